/// <summary>
/// A write of data to a component. A typed write sends its value type as the first data byte.
/// </summary>
public sealed class SetRequest : Request
{
  public SetRequest(ChannelId source, ChannelId target, ComponentId component, byte[] data)
  {
    this.Command = Message2.MessageType.REQUEST;
    this.Add(source, target);
    this.Add(component);
    this.data = data ?? new byte[0];
    this.Finish();
  }

  public SetRequest(ref AltSessionFlags headers, ChannelId source, ChannelId target, ComponentId component, byte[] data)
    : this(source, target, component, data)
  {
    this.Prepend(ref headers);
  }

  public SetRequest(ref AltSessionFlags headers, ChannelId source, ChannelId target, ComponentId component, Parameters.ValueType valueType, byte[] data)
  {
    this.Prepend(ref headers);
    this.Command = Message2.MessageType.REQUEST;
    this.Add(source, target);
    this.Add(component);
    this.data = new byte[1 + (data == null ? 0 : data.Length)];
    this.data[0] = (byte)valueType;
    if (data != null)
    {
      data.CopyTo(this.data, 1);
    }
    this.Finish();
  }
}
