using System.Collections.Generic;

/// <summary>
/// A protocol frame: type, channel, addressing, operation, labels and test settings. Each pair of
/// methods of one name gets and sets one value; bdj() and GetLabels() are one list.
/// </summary>
public sealed class Frame
{
  public enum Operation
  {
    GET,
    SET,
    PING,
    WINK,
    RESTART,
    IDENTITY,
    VALUE,
    GETVLD,
    SETVLD,
    STATUS,
    TRANSP,
    OPEN,
    CLOSE
  }

  public FrameOptions agu = new FrameOptions();

  private string type;
  private string channel;
  private string agzValue;
  private string source;
  private string target;
  private Operation operation;
  private List<Attribute2> labels = new List<Attribute2>();
  private Message2 request;
  private int sequence;
  private string testName;
  private Operation flashType;

  public string agw() { return type; }
  public void agw(string value) { type = value; }

  public string agy() { return channel; }
  public void agy(string value) { channel = value; }

  public string agz() { return agzValue; }
  public void agz(string value) { agzValue = value; }

  public string aha() { return source; }
  public void aha(string value) { source = value; }

  public string ahb() { return target; }
  public void ahb(string value) { target = value; }

  public Operation bdo() { return operation; }
  public void bdo(Operation value) { operation = value; }

  public List<Attribute2> GetLabels()
  {
    return labels;
  }

  public List<Attribute2> bdj()
  {
    return GetLabels();
  }

  /// <summary>
  /// The request that a VALUE frame answers.
  /// </summary>
  public Message2 bdz() { return request; }
  public void bdz(Message2 value) { request = value; }

  public int bea() { return sequence; }
  public void bea(int value) { sequence = value; }

  public string GetTestName() { return testName; }
  public void SetTestName(string value) { testName = value; }

  /// <summary>
  /// OPEN or CLOSE add a short-circuit test to a plan; other values add none.
  /// </summary>
  public Operation GetFlashType() { return flashType; }
  public void SetFlashType(Operation value) { flashType = value; }
}
