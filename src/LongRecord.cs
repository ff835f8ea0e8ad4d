/*
 * Reads and writes a fixed 14-byte record: a big-endian 32-bit address at 0, a net ID byte at 4,
 * an address type byte at 5 and, from byte 6, either a big-endian 32-bit id when the type is 1 or
 * 8 characters for any other type. The type byte decides which of the two id fields the
 * constructors fill and which one ToString and ToByteArray use.
 */
using System;

public sealed class LongRecord : Record
{
  private uint addressSource;
  private byte addressSourceNetID;
  private byte addressSourceAdrType;
  private uint addressSourceIdD;
  private char[] addressSourceId = new char[8];

  public LongRecord(byte[] byteStream, int offset)
  {
    addressSource = ByteOrder.ReadUInt32BigEndian(BitConverter.GetBytes(BitConverter.ToUInt32(byteStream, offset)));
    addressSourceNetID = byteStream[offset + 4];
    addressSourceAdrType = byteStream[offset + 5];

    if (addressSourceAdrType == 1)
    {
      addressSourceIdD = ByteOrder.ReadUInt32BigEndian(BitConverter.GetBytes(BitConverter.ToUInt32(byteStream, offset + 6)));
    }
    else
    {
      // For any type other than 1, the 8 bytes at offset + 6 go into the character id, so the
      // stream needs offset + 14 bytes.
      System.Array.Copy(byteStream, offset + 6, addressSourceId, 0, 8);
    }
  }

  public LongRecord(uint sourceAddress, byte sourceNetId, uint sourceId)
  {
    addressSource = sourceAddress;
    addressSourceNetID = sourceNetId;
    addressSourceIdD = sourceId;
    addressSourceAdrType = 1;
  }

  /// <summary>
  /// Marks the record as type 0 and copies the first 8 elements of sourceId, so sourceId needs at
  /// least 8.
  /// </summary>
  private LongRecord(uint sourceAddress, byte sourceNetId, byte[] sourceId)
  {
    addressSource = sourceAddress;
    addressSourceNetID = sourceNetId;
    System.Array.Copy(sourceId, addressSourceId, addressSourceId.Length);
    addressSourceAdrType = 0;
  }

  public override int GetLength()
  {
    return 14;
  }

  public override string ToString()
  {
    string retVal = "DDP Source Address " + addressSource + " DDP Source Address Net ID " + addressSourceNetID + " Address Identifier " + addressSourceAdrType;

    if (addressSourceAdrType == 1)
      retVal += " Source ID " + addressSourceIdD;
    else
      retVal += " Source ID " + new string(addressSourceId);

    return retVal;
  }

  public override byte[] ToByteArray()
  {
    byte[] byteStream = new byte[GetLength()];

    ByteOrder.WriteUInt32BigEndian(addressSource).CopyTo(byteStream, 0);
    byteStream[4] = addressSourceNetID;
    byteStream[5] = addressSourceAdrType;

    if (addressSourceAdrType == 1)
    {
      // Type 1 fills only bytes 6 to 9, leaving bytes 10 to 13 of the new array at zero.
      ByteOrder.WriteUInt32BigEndian(addressSourceIdD).CopyTo(byteStream, 6);
    }
    else
    {
      for (int i = 0; i < addressSourceId.Length; ++i)
        byteStream[6 + i] = (byte)addressSourceId[i];
    }

    return byteStream;
  }
}
