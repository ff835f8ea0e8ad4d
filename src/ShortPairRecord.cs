/*
 * Maps a fixed 5-byte record: a 16-bit vendor ID at 0 and a unit ID at 2, each through the
 * ByteOrder big-endian helpers, then a model number byte at 4. Both constructors fill the same
 * three fields, and ToByteArray writes them back in that layout.
 */
using System;

public sealed class ShortPairRecord : Record
{
  private ushort vendorID;
  private ushort vendorUnitId;
  private byte modelNumber;

  public ShortPairRecord(ushort vendorID, ushort vendorUnitId, byte modelNumber)
  {
    this.vendorID = vendorID;
    this.vendorUnitId = vendorUnitId;
    this.modelNumber = modelNumber;
  }

  public ShortPairRecord(byte[] byteStream, int offset)
  {
    // Each BitConverter round trip passes the two bytes at that position unchanged to the reader,
    // and the stream needs offset + 5 bytes.
    vendorID = ByteOrder.ReadUInt16BigEndian(BitConverter.GetBytes(BitConverter.ToUInt16(byteStream, offset)));
    vendorUnitId = ByteOrder.ReadUInt16BigEndian(BitConverter.GetBytes(BitConverter.ToUInt16(byteStream, offset + 2)));
    modelNumber = byteStream[offset + 4];
  }

  public override int GetLength()
  {
    return 5;
  }

  public override string ToString()
  {
    return "Vendor ID: " + this.vendorID + " Vendor Unit ID: " + this.vendorUnitId + " Model Number: " + this.modelNumber;
  }

  public override byte[] ToByteArray()
  {
    byte[] retVal = new byte[GetLength()];
    ByteOrder.WriteUInt16BigEndian(this.vendorID).CopyTo(retVal, 0);
    ByteOrder.WriteUInt16BigEndian(this.vendorUnitId).CopyTo(retVal, 2);
    retVal[4] = this.modelNumber;
    return retVal;
  }
}
