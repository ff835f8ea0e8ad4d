using System.Collections.Generic;

/// <summary>
/// One header of a test step: its name (the component), label, header text, values and the
/// settings that shape its request.
/// </summary>
public sealed class Header
{
  public string Label;
  public List<byte> Value = new List<byte>();
  public HeaderKind Kind = new HeaderKind(string.Empty);
  public string ErrorText;
  public string Source;
  public string Target;
  public int of;
  public int ElapsedMs;
  public int TimeoutMs;
  public int QuietGapMs;
  public int oo;
  public int ListIndex;

  internal string text;
  private string name;
  private string format;
  private int index = -1;

  public Header(string identity)
  {
    this.name = identity;
  }

  /// <summary>
  /// A copy of other with its own list of values; a null other gives an empty header.
  /// </summary>
  public Header(Header other)
  {
    if (other != null)
    {
      Label = other.Label;
      Value = new List<byte>(other.Value);
      Kind = other.Kind;
      ErrorText = other.ErrorText;
      Source = other.Source;
      Target = other.Target;
      of = other.of;
      ElapsedMs = other.ElapsedMs;
      TimeoutMs = other.TimeoutMs;
      QuietGapMs = other.QuietGapMs;
      oo = other.oo;
      ListIndex = other.ListIndex;
      text = other.text;
      name = other.name;
      format = other.format;
      index = other.index;
    }
  }

  public Header(string bank, List<byte> values)
  {
    this.name = bank;
    this.Value = values;
  }

  public string GetHeaderText()
  {
    return text;
  }

  public string GetName()
  {
    return name;
  }

  public string GetFormat()
  {
    return format;
  }

  public void SetFormat(string format)
  {
    this.format = format;
  }

  /// <summary>
  /// The header's index; -1 when it has none.
  /// </summary>
  public int GetIndex()
  {
    return index;
  }

  public void SetIndex(int index)
  {
    this.index = index;
  }

  public void SetValue(List<byte> values)
  {
    Value = new List<byte>(values);
  }
}
