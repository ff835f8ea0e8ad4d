/// <summary>
/// Splits a byte stream into a 16-bit header, read from its first two bytes with
/// ByteOrder.ReadUInt16BigEndian, and a body made of the remaining bytes. It can also be built
/// directly from a header value and optional content. GetBytes returns only the body, while the
/// header stays separate behind GetHeader and SetHeader.
/// </summary>
public sealed class PayloadBuffer
{
  protected ushort header;
  protected System.Collections.Generic.List<byte> body = new System.Collections.Generic.List<byte>();

  public PayloadBuffer(System.Collections.ObjectModel.ReadOnlyCollection<byte> bytes)
  {
    from_collection(bytes);
  }

  public PayloadBuffer(byte[] byteStream)
  {
    System.Collections.ObjectModel.ReadOnlyCollection<byte> roc = new System.Collections.ObjectModel.ReadOnlyCollection<byte>(byteStream);
    from_collection(roc);
  }

  public PayloadBuffer(ushort transaction, byte[] content)
  {
    this.header = transaction;
    this.body.AddRange(content);
  }

  public PayloadBuffer(ushort transaction)
  {
    this.header = transaction;
  }

  public byte[] GetBytes()
  {
    return body.ToArray();
  }

  public ushort GetHeader()
  {
    return header;
  }

  public void SetHeader(ushort transaction)
  {
    this.header = transaction;
  }

  public int GetBodyLength()
  {
    return body.Count;
  }

  private void from_collection(System.Collections.ObjectModel.ReadOnlyCollection<byte> byteStream)
  {
    System.Collections.Generic.List<byte> tmp = new System.Collections.Generic.List<byte>(byteStream);
    // A stream shorter than 2 bytes makes GetRange throw.
    this.header = ByteOrder.ReadUInt16BigEndian(tmp.GetRange(0, 2).ToArray());

    // For example, a 5-byte stream leaves a 3-byte body.
    this.body = tmp.GetRange(2, tmp.Count - 2);
  }
}
