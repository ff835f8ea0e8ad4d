using System.Collections.Generic;

/// <summary>
/// A step of a test plan or a protocol message. sm, Command and messageType are one message type;
/// GetHeaderInfo and ayh are one header collection; SetTest and so(Frame) set one frame.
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

  public MessageType sm;
  public bool DisableHeaders;
  public List<byte> Data;
  public Header Headers;
  public int rs;
  public int rt;
  public bool rn;
  public bool rz;
  public bool sa;
  public string sb;
  public bool sc;

  private AltSessionFlags headerInfo = new AltSessionFlags();
  private Frame frame;
  private string name;
  private MessageKind kind;
  private MessageCallback callback;
  private int resultCode;
  private string resultText;
  private int sequence;

  public MessageType Command
  {
    get { return sm; }
    set { sm = value; }
  }

  public MessageType messageType
  {
    get { return sm; }
    set { sm = value; }
  }

  public void SetTest(Frame frame)
  {
    this.frame = frame;
  }

  public void so(Frame frame)
  {
    SetTest(frame);
  }

  public Frame aym()
  {
    return frame;
  }

  public void SetName(string name)
  {
    this.name = name;
  }

  public string ayj()
  {
    return name;
  }

  public AltSessionFlags GetHeaderInfo()
  {
    return headerInfo;
  }

  public AltSessionFlags ayh()
  {
    return GetHeaderInfo();
  }

  public void so(MessageKind kind)
  {
    this.kind = kind;
  }

  public MessageKind ayp()
  {
    return kind;
  }

  public void SetCallback(MessageCallback callback)
  {
    this.callback = callback;
  }

  public MessageCallback ayq()
  {
    return callback;
  }

  /// <summary>
  /// The message type's name, at least three characters.
  /// </summary>
  public string ayt()
  {
    return sm.ToString();
  }

  /// <summary>
  /// Keeps its own copy of the bytes.
  /// </summary>
  public void so(List<byte> data)
  {
    Data = new List<byte>(data);
  }

  /// <summary>
  /// Sets the result: a code and its text.
  /// </summary>
  public void so(int code, string text)
  {
    resultCode = code;
    resultText = text;
  }

  public int ayo()
  {
    return resultCode;
  }

  public string ayn()
  {
    return resultText;
  }

  public void sp(int sequence)
  {
    this.sequence = sequence;
  }

  public int sq()
  {
    return sequence;
  }
}
