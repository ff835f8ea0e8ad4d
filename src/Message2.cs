using System.Collections.Generic;

/// <summary>
/// A step of a test plan or a protocol message.
/// </summary>
public abstract class Message2
{
  public enum MessageType
  {
    Connect,
    REQUEST,
    RESPONSE,
    TRANSPARENT,
    FLOW,
    ERROR,
    EXTSYNCH,
    InitTest,
    TestOpenShort,
    TestClosedShort,
    CloseTest
  }

  /// <summary>
  /// 0 is none of these.
  /// </summary>
  public enum MessageKind
  {
    REQUEST = 1,
    RESPONSE,
    SPONTANEOUS
  }

  public delegate void MessageCallback(object sender, List<byte> data);

  public MessageType Command;
  public bool DisableHeaders;
  public List<byte> Data;
  public Header Headers;
  public int rs;
  public int Timeout;
  public bool rn;
  public bool Handled;
  public bool sa;
  public string ErrorText;
  public bool sc;

  private AltSessionFlags headerInfo = new AltSessionFlags();
  private Frame frame;
  private string name;
  private MessageKind kind;
  private MessageCallback callback;
  private int resultCode;
  private string resultText;
  private int sequence;

  public void SetTest(Frame frame)
  {
    this.frame = frame;
  }

  public Frame GetTest()
  {
    return frame;
  }

  public void SetName(string name)
  {
    this.name = name;
  }

  public string GetName()
  {
    return name;
  }

  public AltSessionFlags GetHeaderInfo()
  {
    return headerInfo;
  }

  public void SetKind(MessageKind kind)
  {
    this.kind = kind;
  }

  public MessageKind GetKind()
  {
    return kind;
  }

  public void SetCallback(MessageCallback callback)
  {
    this.callback = callback;
  }

  public MessageCallback GetCallback()
  {
    return callback;
  }

  /// <summary>
  /// The message type's name, at least three characters.
  /// </summary>
  public string GetTypeName()
  {
    return Command.ToString();
  }

  /// <summary>
  /// Keeps its own copy of the bytes.
  /// </summary>
  public void SetData(List<byte> data)
  {
    Data = new List<byte>(data);
  }

  /// <summary>
  /// Sets the result: a code and its text.
  /// </summary>
  public void SetResult(int code, string text)
  {
    resultCode = code;
    resultText = text;
  }

  public int GetResultCode()
  {
    return resultCode;
  }

  public string GetResultText()
  {
    return resultText;
  }

  public void SetSequence(int sequence)
  {
    this.sequence = sequence;
  }

  public int GetSequence()
  {
    return sequence;
  }
}
