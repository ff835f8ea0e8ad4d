/// <summary>
/// The answer to a request, sent as its encoder; its source and target are the encoder's.
/// </summary>
public class ResponseMessage : Message2
{
  protected RequestBase request;
  protected Encoder encoder;

  public ResponseMessage(RequestBase request, Encoder encoder)
  {
    this.request = request;
    this.encoder = encoder;
    this.Command = Message2.MessageType.RESPONSE;
    SetKind(Message2.MessageKind.RESPONSE);
  }

  public ChannelId GetSource()
  {
    return encoder.GetIdentity().GetSource();
  }

  public ChannelId GetTarget()
  {
    return encoder.GetIdentity().GetTarget();
  }
}
