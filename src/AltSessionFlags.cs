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

  public void Clear()
  {
    headers.Clear();
  }

  /// <summary>
  /// Index must be in 0..count-1, or the list indexer throws ArgumentOutOfRangeException.
  /// </summary>
  public Header GetHeader(int index)
  {
    return headers[index];
  }

  public void AddKVP(Header header)
  {
    headers.Add(header);
  }
}
