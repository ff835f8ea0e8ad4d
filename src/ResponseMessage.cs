/// <summary>
/// The answer to a request, sent as its encoder; bbo and bbr are the encoder's source and target.
/// </summary>
public class ResponseMessage : Message2
{
  protected RequestBase request;
  protected Encoder encoder;

  public ResponseMessage(RequestBase request, Encoder encoder)
  {
    this.request = request;
    this.encoder = encoder;
    this.messageType = Message2.MessageType.RESPONSE;
    so(Message2.MessageKind.RESPONSE);
  }

  public ChannelId bbo()
  {
    return encoder.xk().GetSource();
  }

  public ChannelId bbr()
  {
    return encoder.xk().GetTarget();
  }
}
