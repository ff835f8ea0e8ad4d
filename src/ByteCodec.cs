using System.Collections.Generic;

public static class ByteCodec
{
  /// <summary>
  /// The bytes of a hex number, high byte first, padded in front with zeros to at least length
  /// bytes.
  /// </summary>
  public static List<byte> FromLongHexString(int length, string hex)
  {
    List<byte> bytes = new List<byte>(ByteConverter.AsciiHexToBytes(hex));
    while (bytes.Count < length)
    {
      bytes.Insert(0, 0);
    }
    return bytes;
  }
}
