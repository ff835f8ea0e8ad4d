using System.Collections.Generic;

/// <summary>
/// The wire form of a message: the identity's bytes, then the message's serialized bytes.
/// </summary>
public sealed class Encoder
{
  private Identity identity;
  private Message message;

  public Encoder(Identity identity, Message message)
  {
    this.identity = identity;
    this.message = message;
  }

  public Identity GetIdentity()
  {
    return identity;
  }

  public void ToByteArray(List<byte> bytes)
  {
    bytes.AddRange(ByteOrder.WriteUInt16BigEndian((ushort)identity.GetSource()));
    bytes.AddRange(ByteOrder.WriteUInt16BigEndian((ushort)identity.GetTarget()));
    message.Serialize(bytes);
  }
}
