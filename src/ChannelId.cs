/// <summary>
/// A 16-bit channel address; its text is the decimal number.
/// </summary>
public struct ChannelId
{
  private ushort value;

  public static explicit operator ChannelId(ushort value)
  {
    ChannelId id = new ChannelId();
    id.value = value;
    return id;
  }

  public static explicit operator ChannelId(string text)
  {
    return (ChannelId)ushort.Parse(text);
  }

  public static explicit operator ushort(ChannelId id)
  {
    return id.value;
  }

  public override string ToString()
  {
    return value.ToString();
  }
}
