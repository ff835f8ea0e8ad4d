using System;
using System.Collections.Generic;
using System.Text;

public static class ByteConverter
{
  /// <summary>
  /// Pairs of hex digits give bytes; every other character is passed over, and a last unpaired
  /// digit is dropped.
  /// </summary>
  public static byte[] AsciiHexToBytes(string text)
  {
    List<byte> bytes = new List<byte>();
    int high = -1;
    foreach (char c in text)
    {
      if (!Uri.IsHexDigit(c))
      {
        continue;
      }
      int digit = Convert.ToInt32(c.ToString(), 16);
      if (high < 0)
      {
        high = digit;
      }
      else
      {
        bytes.Add((byte)(high << 4 | digit));
        high = -1;
      }
    }
    return bytes.ToArray();
  }

  public static string BytesToAscii(byte[] data)
  {
    return Encoding.ASCII.GetString(data);
  }

  public static byte[] AsciiToBytes(string text)
  {
    return Encoding.ASCII.GetBytes(text);
  }

  public static string DumpHexString(byte[] data)
  {
    return Convert.ToHexString(data);
  }

  /// <summary>
  /// The first length bytes as two hex digits each, joined by separator.
  /// </summary>
  public static string BytesToAsciiHex(byte[] data, int length, string separator)
  {
    string[] parts = new string[length];
    for (int i = 0; i < length; i++)
    {
      parts[i] = data[i].ToString("X2");
    }
    return string.Join(separator, parts);
  }
}
