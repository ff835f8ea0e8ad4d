using System;
using System.Security.Cryptography;

/// <summary>
/// AES in counter mode with two independent streams, A and B, under one key. Each stream's key
/// stream is AES of its counter block, the block counted up (big-endian) for every 16 bytes.
/// </summary>
public sealed class AesCtrCipher
{
  private sealed class Stream
  {
    public byte[] counter;
    public long position;
  }

  private Aes aes;
  private Stream a = new Stream();
  private Stream b = new Stream();

  public void SetKey(byte[] key)
  {
    aes = Aes.Create();
    aes.Key = key;
  }

  public void SetKeyA(byte[] counter)
  {
    a.counter = (byte[])counter.Clone();
    a.position = 0;
  }

  public void SetKeyB(byte[] counter)
  {
    b.counter = (byte[])counter.Clone();
    b.position = 0;
  }

  public void SeekStreamA(uint position)
  {
    a.position = position;
  }

  public void SeekStreamB(uint position)
  {
    b.position = position;
  }

  public int ProcessA(byte[] input, int length, out byte[] output)
  {
    return Process(a, input, length, out output);
  }

  public int ProcessB(byte[] input, int length, out byte[] output)
  {
    return Process(b, input, length, out output);
  }

  public void EndA()
  {
    a = new Stream();
  }

  public void EndB()
  {
    b = new Stream();
  }

  private int Process(Stream stream, byte[] input, int length, out byte[] output)
  {
    output = new byte[length];
    byte[] keyStream = null;
    long block = -1;
    for (int i = 0; i < length; i++, stream.position++)
    {
      if (stream.position / 16 != block)
      {
        block = stream.position / 16;
        keyStream = aes.EncryptEcb(CounterBlock(stream.counter, block), PaddingMode.None);
      }
      output[i] = (byte)(input[i] ^ keyStream[stream.position % 16]);
    }
    return length;
  }

  /// <summary>
  /// The counter block plus blockIndex, as one 128-bit big-endian number.
  /// </summary>
  private static byte[] CounterBlock(byte[] counter, long blockIndex)
  {
    byte[] result = (byte[])counter.Clone();
    ulong carry = (ulong)blockIndex;
    for (int i = result.Length - 1; i >= 0 && carry != 0; i--)
    {
      ulong sum = result[i] + (carry & 0xFF);
      result[i] = (byte)sum;
      carry = (carry >> 8) + (sum >> 8);
    }
    return result;
  }
}
