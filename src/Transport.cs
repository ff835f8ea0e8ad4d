using System;
using System.Collections.Generic;

/// <summary>
/// A channel that exchanges messages. Bytes that arrive are put in Input and moved by Pump;
/// OnBytesReceived tells listeners that bytes came, OnMessageReceived hands them a message.
/// </summary>
public abstract class Transport
{
  public enum Reason
  {
  }

  public List<byte> Input = new List<byte>();

  public Message2.MessageCallback DefaultCallback;

  public event Action BytesReceived;

  public event Action<Reason, Message2> MessageReceived;

  protected void OnBytesReceived()
  {
    Action listeners = BytesReceived;
    if (listeners != null)
    {
      listeners();
    }
  }

  protected void OnMessageReceived(Reason reason, Message2 message)
  {
    Action<Reason, Message2> listeners = MessageReceived;
    if (listeners != null)
    {
      listeners(reason, message);
    }
  }

  public abstract string ChannelName();

  public abstract void Pump();

  public abstract Message2 Exchange(int channel, Message2 message);

  public abstract bool IsConnected();
}
