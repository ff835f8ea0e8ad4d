/// <summary>
/// Replaces the list's contents with a frame: the value 2, a big-endian 16-bit length and the
/// encoder's payload, then a 16-bit checksum computed over the payload alone.
/// </summary>
public class SerializableMessage
{
  protected Encoder encoder;

  public SerializableMessage(Encoder data)
  {
    encoder = data;
  }

  public Encoder GetEncoder()
  {
    return encoder;
  }

  public void SetEncoder(Encoder data)
  {
    encoder = data;
  }

  public virtual void Write(System.Collections.Generic.List<byte> bytes)
  {
    bytes.Clear();
    encoder.ToByteArray(bytes);

    // This is taken before the checksum is appended, so the length excludes it.
    ushort length = (ushort)bytes.Count;
    bytes.AddRange(ByteOrder.WriteUInt16BigEndian(Checksum.GetChecksumU16Bit(bytes.ToArray())));
    bytes.Insert(0, (byte)2);
    bytes.InsertRange(1, ByteOrder.WriteUInt16BigEndian(length));
  }
}
