/// <summary>
/// One label of a frame: its bank (the component, also read as acs), its header bytes as hex text
/// (also read as act) and their length, its label and the value adf that becomes a request's rs.
/// </summary>
public sealed class Attribute2
{
  public string Bank;
  public string Headers;
  public int HeaderLength;
  public string Label;
  public int adf;

  public string acs
  {
    get { return Bank; }
    set { Bank = value; }
  }

  public string act
  {
    get { return Headers; }
    set { Headers = value; }
  }

  /// <summary>
  /// Gives the header this label's text, label and adf.
  /// </summary>
  public void BuildSTFLFileHeader(ref Header header)
  {
    header.text = Headers;
    header.Label = Label;
    header.of = adf;
  }
}
