/// <summary>
/// Builds a Connect request from a source and target channel and a component. Every constructor
/// sets Command, adds the channel pair, adds the component and then calls Finish. The overloads
/// differ only in first attaching an existing Message2 (prepended, or appended when prepend is
/// false) or an AltSessionFlags through Prepend.
/// </summary>
public sealed class ConnectionBuilder : Request
{
  public ConnectionBuilder(ChannelId source, ChannelId target, ComponentId component)
  {
    this.Command = Message2.MessageType.Connect;
    this.Add(source, target);
    this.Add(component);
    this.Finish();
  }

  /// <summary>
  /// message is always prepended in this overload.
  /// </summary>
  public ConnectionBuilder(ref Message2 message, ChannelId source, ChannelId target, ComponentId component)
  {
    this.Prepend(ref message);
    this.Command = Message2.MessageType.Connect;
    this.Add(source, target);
    this.Add(component);
    this.Finish();
  }

  public ConnectionBuilder(ref Message2 message, ChannelId source, ChannelId target, ComponentId component, bool prepend)
  {
    // prepend chooses between Prepend and Append for message.
    if (prepend)
      this.Prepend(ref message);
    else
      this.Append(ref message);

    this.Command = Message2.MessageType.Connect;
    this.Add(source, target);
    this.Add(component);
    this.Finish();
  }

  public ConnectionBuilder(ref AltSessionFlags headers, ChannelId source, ChannelId target, ComponentId component)
  {
    this.Prepend(ref headers);

    this.Command = Message2.MessageType.Connect;
    this.Add(source, target);
    this.Add(component);
    this.Finish();
  }
}
