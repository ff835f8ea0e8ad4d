/// <summary>
/// A packet of one type byte over a PayloadBuffer; each subclass gives its encoding.
/// </summary>
public abstract class BasePacket
{
  private byte type;

  public PayloadBuffer Data;

  protected BasePacket(byte type, PayloadBuffer data)
  {
    this.type = type;
    this.Data = data;
  }

  public byte TypeAsByte()
  {
    return type;
  }

  public abstract byte[] EncodeValue();
}
