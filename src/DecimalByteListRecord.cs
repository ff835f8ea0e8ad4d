/// <summary>
/// Holds the same bytes as ByteListRecord; only the text form differs.
/// </summary>
public sealed class DecimalByteListRecord : ByteListRecord
{
  public DecimalByteListRecord(byte[] data, int offset) : base(data, offset)
  {
  }

  public override string ToString()
  {
    string retVal = "Content:";

    // Each value is written in decimal after a space.
    foreach (byte x in items)
    {
      retVal += " " + x;
    }

    return retVal;
  }
}
