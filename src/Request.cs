/// <summary>
/// A request for one component between two channels. Add sets its source, target and component,
/// and Finish builds its Encoder: the Identity of source and target and a ValueMessage of the
/// component and data. Prepend and Append put copies of another message's headers before or after
/// its own.
/// </summary>
public abstract class Request : RequestBase
{
  protected ChannelId source;
  protected ChannelId target;
  protected ComponentId component = new ComponentId(0);
  protected byte[] data = new byte[0];
  private Encoder encoder;

  public override PollResponse GetResponse()
  {
    return new PollResponse(this);
  }

  protected void Add(ChannelId source, ChannelId target)
  {
    this.source = source;
    this.target = target;
  }

  protected void Add(ComponentId component)
  {
    this.component = component;
  }

  protected void Finish()
  {
    encoder = new Encoder(new Identity(source, target), new ValueMessage(component, data));
  }

  protected void Prepend(ref Message2 message)
  {
    AltSessionFlags headers = message.GetHeaderInfo();
    Prepend(ref headers);
  }

  protected void Append(ref Message2 message)
  {
    AltSessionFlags headers = message.GetHeaderInfo();
    for (int i = 0; i < headers.GetHeadersCount(); i++)
    {
      GetHeaderInfo().AddKVP(new Header(headers.GetHeader(i)));
    }
  }

  protected void Prepend(ref AltSessionFlags headers)
  {
    AltSessionFlags own = new AltSessionFlags();
    for (int i = 0; i < headers.GetHeadersCount(); i++)
    {
      own.AddKVP(new Header(headers.GetHeader(i)));
    }
    for (int i = 0; i < GetHeaderInfo().GetHeadersCount(); i++)
    {
      own.AddKVP(GetHeaderInfo().GetHeader(i));
    }
    GetHeaderInfo().Clear();
    for (int i = 0; i < own.GetHeadersCount(); i++)
    {
      GetHeaderInfo().AddKVP(own.GetHeader(i));
    }
  }

  public ChannelId GetSource()
  {
    return source;
  }

  public ChannelId GetTarget()
  {
    return target;
  }

  public Encoder GetEncoder()
  {
    return encoder;
  }
}
