using System.Collections.Generic;

/// <summary>
/// One header of a test step: its name (the component), label, header text, values and the
/// settings that shape its request. Value and ns are one list of values.
/// </summary>
public sealed class Header
{
  public string Label;
  public List<byte> ns = new List<byte>();
  public HeaderKind nr = new HeaderKind(string.Empty);
  public string ny;
  public string ob;
  public string oc;
  public int of;
  public int oi;
  public int ok;
  public int ol;
  public int oo;
  public int op;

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
      ns = new List<byte>(other.ns);
      nr = other.nr;
      ny = other.ny;
      ob = other.ob;
      oc = other.oc;
      of = other.of;
      oi = other.oi;
      ok = other.ok;
      ol = other.ol;
      oo = other.oo;
      op = other.op;
      text = other.text;
      name = other.name;
      format = other.format;
      index = other.index;
    }
  }

  public Header(string bank, List<byte> values)
  {
    this.name = bank;
    this.ns = values;
  }

  public List<byte> Value
  {
    get { return ns; }
    set { ns = value; }
  }

  public string GetHeaderText()
  {
    return text;
  }

  public string awa()
  {
    return name;
  }

  public string awe()
  {
    return format;
  }

  public void ot(string format)
  {
    this.format = format;
  }

  /// <summary>
  /// The header's index; -1 when it has none.
  /// </summary>
  public int ot()
  {
    return index;
  }

  public void os(int index)
  {
    this.index = index;
  }

  public void os(List<byte> values)
  {
    ns = new List<byte>(values);
  }
}
