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
    string retVal = "Content: ";

    // Values are joined with no separator between them.
    foreach (byte x in items)
    {
      retVal += "0x" + (int)x;
    }

    return retVal;
  }
}
