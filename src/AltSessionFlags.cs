using System.Collections.Generic;

/// <summary>
/// A collection of headers.
/// </summary>
public sealed class AltSessionFlags
{
  private List<Header> headers = new List<Header>();

  public int GetHeadersCount()
  {
    return headers.Count;
  }

  public int awg()
  {
    return GetHeadersCount();
  }

  public void awh()
  {
    headers.Clear();
  }

  public Header pc(int index)
  {
    return headers[index];
  }

  public void AddKVP(Header header)
  {
    headers.Add(header);
  }

  public void pc(Header header)
  {
    AddKVP(header);
  }
}
