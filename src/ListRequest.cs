/// <summary>
/// A request for the list of a channel's components.
/// </summary>
public sealed class ListRequest : Request
{
  public ListRequest(ChannelId source, ChannelId target)
  {
    this.Command = Message2.MessageType.REQUEST;
    this.Add(source, target);
    this.Finish();
  }
}
