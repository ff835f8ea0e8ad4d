/*
 * Holds one frame's settings in private fields behind get and set pairs, with no checks, so a
 * value read before it is set is null, 0 or GET. Options and the label list are made with the
 * frame and handed out as the live objects, so changes made through them change the frame.
 */
using System.Collections.Generic;

/// <summary>
/// A protocol frame: type, channel, addressing, operation, labels and test settings.
/// </summary>
public sealed class Frame
{
  /// <summary>
  /// GET is the first member and so the default of Operation; moving members changes what an unset
  /// operation or flash type means.
  /// </summary>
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

  public FrameOptions Options = new FrameOptions();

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
  /// <summary>
  /// Left unset it is GET, which adds no short-circuit test.
  /// </summary>
  private Operation flashType;

  public string GetTypeName() { return type; }
  public void SetTypeName(string value) { type = value; }

  public string GetChannel() { return channel; }
  public void SetChannel(string value) { channel = value; }

  public string agz() { return agzValue; }
  public void agz(string value) { agzValue = value; }

  public string GetSource() { return source; }
  public void SetSource(string value) { source = value; }

  public string GetTarget() { return target; }
  public void SetTarget(string value) { target = value; }

  public Operation GetOperation() { return operation; }
  public void SetOperation(Operation value) { operation = value; }

  public List<Attribute2> GetLabels()
  {
    // The frame's own list, not a copy; callers add labels by changing it.
    return labels;
  }

  /// <summary>
  /// The request that a VALUE frame answers.
  /// </summary>
  public Message2 GetAnsweredRequest() { return request; }
  public void SetAnsweredRequest(Message2 value) { request = value; }

  public int GetSequence() { return sequence; }
  public void SetSequence(int value) { sequence = value; }

  public string GetTestName() { return testName; }
  public void SetTestName(string value) { testName = value; }

  /// <summary>
  /// OPEN or CLOSE add a short-circuit test to a plan; other values add none.
  /// </summary>
  public Operation GetFlashType() { return flashType; }
  public void SetFlashType(Operation value) { flashType = value; }
}
