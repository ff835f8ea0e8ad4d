/// <summary>
/// The source and target channel of a message; on the wire each is two bytes, big-endian.
/// </summary>
public sealed class Identity
{
  private ChannelId source;
  private ChannelId target;

  public Identity(ChannelId source, ChannelId target)
  {
    this.source = source;
    this.target = target;
  }

  public Identity(Identity other)
  {
    this.source = other.source;
    this.target = other.target;
  }

  public ChannelId GetSource()
  {
    return source;
  }

  public ChannelId GetTarget()
  {
    return target;
  }

  /// <summary>
  /// Turns the identity round for an answer: source and target change places.
  /// </summary>
  public void Reverse()
  {
    ChannelId first = source;
    source = target;
    target = first;
  }
}
