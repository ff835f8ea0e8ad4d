/*
 * Holds a one-byte parameter number and a 16-bit value, read from or written to a 3-byte stream:
 * the number at index 0 and the value in bytes 1 and 2 through the ByteOrder big-endian helpers.
 * GetKind/SetKind and GetPort/SetPort use the same two fields that ConvertToByteStream writes.
 */
using System;

public sealed class BytePortPayload : Binding
{
  private byte parameterNumber;
  private ushort parameterValue;

  public BytePortPayload(byte parameterNumber, ushort parameterValue) : base(Binding.ParameterType.NONE)
  {
    this.parameterNumber = parameterNumber;
    this.parameterValue = parameterValue;
  }

  public BytePortPayload(byte[] byteStream) : base(Binding.ParameterType.NONE)
  {
    parameterNumber = byteStream[0];
    // The ToUInt16 and GetBytes round trip passes bytes 1 and 2 unchanged to the reader, and the
    // stream needs at least 3 bytes.
    parameterValue = ByteOrder.ReadUInt16BigEndian(BitConverter.GetBytes(BitConverter.ToUInt16(byteStream, 1)));
  }

  public byte GetKind()
  {
    return parameterNumber;
  }

  public void SetKind(byte parameterNumber)
  {
    this.parameterNumber = parameterNumber;
  }

  public ushort GetPort()
  {
    return parameterValue;
  }

  public void SetPort(ushort parameterValue)
  {
    this.parameterValue = parameterValue;
  }

  public override string ToString()
  {
    return "Parameter Number: " + parameterNumber + " Parameter Value: " + parameterValue;
  }

  public override byte[] ConvertToByteStream()
  {
    byte[] retVal = new byte[3];
    retVal[0] = this.parameterNumber;
    ByteOrder.WriteUInt16BigEndian(this.parameterValue).CopyTo(retVal, 1);
    return retVal;
  }
}
