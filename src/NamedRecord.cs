/*
 * Serializes a big-endian 32-bit flag, a type byte and an ASCII address string as one record whose
 * length is 5 plus the string's character count.
 */
using System;

public sealed class NamedRecord : Record
{
  private uint addressFlag;
  private byte addressType;
  private string ipv4;

  public NamedRecord(uint addressFlag, byte addressType, string ipv4)
  {
    this.addressFlag = addressFlag;
    this.addressType = addressType;
    this.ipv4 = ipv4;
  }

  public NamedRecord(byte[] byteStream, int offset)
  {
    addressFlag = ByteOrder.ReadUInt32BigEndian(BitConverter.GetBytes(BitConverter.ToUInt32(byteStream, offset)));
    addressType = byteStream[offset + 4];
    // The string takes every byte from offset + 5 to the end of the buffer, so any trailing bytes
    // become part of the address.
    ipv4 = System.Text.Encoding.ASCII.GetString(byteStream, offset + 5, byteStream.Length - offset - 5);
  }

  public override int GetLength()
  {
    return 5 + ipv4.Length;
  }

  public override string ToString()
  {
    return "Address Flag: " + this.addressFlag + " Address Type: " + this.addressType + " IP Address: " + this.ipv4;
  }

  public override byte[] ToByteArray()
  {
    byte[] retVal = new byte[this.GetLength()];
    ByteOrder.WriteUInt32BigEndian(this.addressFlag).CopyTo(retVal, 0);
    retVal[4] = this.addressType;
    System.Text.Encoding.ASCII.GetBytes(this.ipv4).CopyTo(retVal, 5);

    return retVal;
  }
}
