/// <summary>
/// Encodes the packet as its type byte followed by the payload's body bytes, without the payload's
/// header.
/// </summary>
public sealed class PrefixedPacket : BasePacket {
    public PrefixedPacket(byte Type, PayloadBuffer data) : base(Type, data) {}

    public override byte[] EncodeValue() {
    byte[] body = Data.GetBytes();
    byte[] encoded = new byte[1 + body.Length];

    encoded[0] = TypeAsByte();
    body.CopyTo(encoded, 1);

    return encoded;
  }
}
