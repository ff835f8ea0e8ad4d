/// <summary>
/// Holds payload bytes in a scrambled form and reads them back one at a time.
/// </summary>
public abstract class IPayloadHandler
{
  protected byte[] scrambled;

  public abstract void Load(byte[] data);

  public abstract byte GetByte(int index);

  public abstract ushort Scramble(byte[] values);

  public abstract int Length();
}
