/// <summary>
/// Base for records that report their byte length and serialize themselves.
/// </summary>
public abstract class Record
{
  protected Record()
  {
  }

  public abstract int GetLength();

  public abstract byte[] ToByteArray();
}
