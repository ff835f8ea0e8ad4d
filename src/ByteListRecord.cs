/*
 * Wraps every byte from a given offset to the end of a buffer as a record whose length and
 * serialized form are those bytes.
 */
using System;

public class ByteListRecord : Record
{
  protected System.Collections.Generic.List<byte> items = new System.Collections.Generic.List<byte>();

  public ByteListRecord(byte[] data, int offset)
  {
    // An offset at or past the end of data leaves the record empty.
    for (int i = offset; i < data.Length; ++i)
    {
      items.Add(data[i]);
    }
  }

  public override int GetLength()
  {
    return items.Count;
  }

  public override string ToString()
  {
    return "Content: " + BitConverter.ToString(items.ToArray());
  }

  public override byte[] ToByteArray()
  {
    return items.ToArray();
  }
}
