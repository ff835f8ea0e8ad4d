/// <summary>
/// One label of a frame: its bank (the component), its header bytes as hex text and their length,
/// its label and the value adf that becomes a request's rs.
/// </summary>
public sealed class Attribute2
{
  public string Bank;
  public string Headers;
  public int HeaderLength;
  public string Label;
  public int adf;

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
