using System.IO;

/// <summary>
/// Reads an image file written as hex text into a stream, two digits a byte, each byte XORed with
/// the key (repeated; an empty key changes nothing).
/// </summary>
public sealed class HexCodec
{
  private bool skipSeparators;
  private bool refuseOddDigits;
  private bool rewind;
  private byte[] key = new byte[0];
  private string message = string.Empty;

  /// <summary>
  /// When set, characters that are not hex digits are passed over; else they are refused.
  /// </summary>
  public void SetSkipSeparators(bool skip)
  {
    skipSeparators = skip;
  }

  /// <summary>
  /// When set, an odd count of hex digits is refused; else the last digit is dropped.
  /// </summary>
  public void SetRefuseOddDigits(bool refuse)
  {
    refuseOddDigits = refuse;
  }

  /// <summary>
  /// When set, the stream is rewound after loading.
  /// </summary>
  public void SetRewind(bool rewindAfter)
  {
    rewind = rewindAfter;
  }

  public void SetKey(byte[] key)
  {
    this.key = key;
  }

  /// <summary>
  /// Writes the image's bytes to output, after what it holds unless clear is set.
  /// </summary>
  public void Load(string path, ref MemoryStream output, bool clear)
  {
    string text = File.ReadAllText(path);
    int digits = 0;
    foreach (char c in text)
    {
      if (System.Uri.IsHexDigit(c))
      {
        digits++;
      }
      else if (!skipSeparators)
      {
        throw new InvalidDataException("Not a hex digit in " + path);
      }
    }
    if (refuseOddDigits && digits % 2 != 0)
    {
      throw new InvalidDataException("Odd count of hex digits in " + path);
    }
    byte[] image = ByteConverter.AsciiHexToBytes(text);
    for (int i = 0; i < image.Length && key.Length > 0; i++)
    {
      image[i] ^= key[i % key.Length];
    }
    if (clear)
    {
      output.SetLength(0);
    }
    output.Write(image, 0, image.Length);
    if (rewind)
    {
      output.Position = 0;
    }
    message = image.Length + " bytes read from " + path;
  }

  public string GetMessage()
  {
    return message;
  }
}
