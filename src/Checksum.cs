using System.IO;

/// <summary>
/// A 16-bit checksum: the sum of all bytes, wrapping at 65536.
/// </summary>
public static class Checksum
{
  public static ushort GetChecksumU16Bit(byte[] data)
  {
    ushort sum = 0;
    foreach (byte b in data)
    {
      sum = unchecked((ushort)(sum + b));
    }
    return sum;
  }

  /// <summary>
  /// The checksum of length bytes of the stream from offset; the stream's position moves.
  /// </summary>
  public static ushort GetChecksumU16Bit(ref MemoryStream stream, long offset, long length)
  {
    byte[] data = new byte[length];
    stream.Position = offset;
    stream.ReadExactly(data, 0, data.Length);
    return GetChecksumU16Bit(data);
  }
}
