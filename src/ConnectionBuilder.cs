/// <summary>
/// Every constructor sets the Connect type, adds both channels and then the component, and calls
/// Finish last.
/// </summary>
public sealed class ConnectionBuilder : Request
{
  public ConnectionBuilder(ChannelId dspm, ChannelId ldsp, ComponentId reserved)
  {
    this.Command = Message2.MessageType.Connect;
    this.Add(dspm, ldsp);
    this.Add(reserved);
    this.Finish();
  }

  /// <summary>
  /// bm is always prepended in this overload.
  /// </summary>
  public ConnectionBuilder(ref Message2 bm, ChannelId dspm, ChannelId ldsp, ComponentId reserved)
  {
    this.Prepend(ref bm);
    this.Command = Message2.MessageType.Connect;
    this.Add(dspm, ldsp);
    this.Add(reserved);
    this.Finish();
  }

  public ConnectionBuilder(ref Message2 bm, ChannelId dspm, ChannelId ldsp, ComponentId reserved, bool prepend)
  {
    // prepend chooses between Prepend and Append for bm.
    if (prepend)
      this.Prepend(ref bm);
    else
      this.Append(ref bm);

    this.Command = Message2.MessageType.Connect;
    this.Add(dspm, ldsp);
    this.Add(reserved);
    this.Finish();
  }

  /// <summary>
  /// Same steps as the Message2 overload, with AltSessionFlags prepended.
  /// </summary>
  public ConnectionBuilder(ref AltSessionFlags bm, ChannelId dspm, ChannelId ldsp, ComponentId reserved)
  {
    this.Prepend(ref bm);

    this.Command = Message2.MessageType.Connect;
    this.Add(dspm, ldsp);
    this.Add(reserved);
    this.Finish();
  }
}
