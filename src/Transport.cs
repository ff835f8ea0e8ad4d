using System;
using System.Collections.Generic;

/// <summary>
/// A channel that exchanges messages. Bytes that arrive are put in ni and moved by Pump; no() tells
/// listeners that bytes came, no(au, message) hands them a message. nq() is ChannelName().
/// </summary>
public abstract class Transport
{
  public enum au
  {
  }

  public List<byte> ni = new List<byte>();

  public Message2.MessageCallback nn;

  public event Action BytesReceived;

  public event Action<au, Message2> MessageReceived;

  protected void no()
  {
    Action listeners = BytesReceived;
    if (listeners != null)
    {
      listeners();
    }
  }

  protected void no(au reason, Message2 message)
  {
    Action<au, Message2> listeners = MessageReceived;
    if (listeners != null)
    {
      listeners(reason, message);
    }
  }

  public string nq()
  {
    return ChannelName();
  }

  public abstract string ChannelName();

  public abstract void Pump();

  public abstract Message2 Exchange(int channel, Message2 message);

  public abstract bool IsConnected();
}
