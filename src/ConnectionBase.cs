using System;
using System.Collections.Generic;

/// <summary>
/// A link that opens, closes, writes and reads bytes. Each public call wraps the protected
/// operation that a link overrides; bytes that the waiting check has read are kept until a read
/// takes them.
/// </summary>
public abstract class ConnectionBase
{
  private List<byte> waiting = new List<byte>();

  /// <summary>
  /// Raised by the link with CONNECTED, RX_BYTES and DISCONNECTED.
  /// </summary>
  public event Action<ConnectionBase, ConnectionEvent> ConnectionChanged;

  public abstract string GetName();

  public abstract string GetLogName();

  public abstract bool IsNetworkLink();

  public abstract bool IsSerialLink();

  public abstract bool IsActive();

  protected abstract void Open();

  protected abstract void SetTimeout(int timeoutMs);

  protected abstract void OpenWithPort(int port);

  protected abstract void Write(byte[] buffer, int offset, int count);

  protected abstract int Read(byte[] buffer, int offset, int count);

  protected abstract void Close();

  protected abstract void Configure(string comLine, Dictionary<string, string> settings);

  protected void OnConnectionChanged(ConnectionEvent connectionEvent)
  {
    Action<ConnectionBase, ConnectionEvent> listeners = ConnectionChanged;
    if (listeners != null)
    {
      listeners(this, connectionEvent);
    }
  }

  /// <summary>
  /// True when someone listens to the link's events.
  /// </summary>
  protected bool HasListeners()
  {
    return ConnectionChanged != null;
  }

  public void Connect()
  {
    Open();
  }

  public void Disconnect()
  {
    Close();
  }

  public void Send(byte[] buffer, int offset, int count)
  {
    Write(buffer, offset, count);
  }

  public int Receive(byte[] buffer, int offset, int count)
  {
    int taken = 0;
    while (taken < count && waiting.Count > 0)
    {
      buffer[offset + taken++] = waiting[0];
      waiting.RemoveAt(0);
    }
    if (taken < count)
    {
      taken += Read(buffer, offset + taken, count - taken);
    }
    return taken;
  }

  /// <summary>
  /// Adds what has arrived to data.
  /// </summary>
  public void Receive(List<byte> data)
  {
    byte[] buffer = new byte[4096];
    int count = Receive(buffer, 0, buffer.Length);
    for (int i = 0; i < count; i++)
    {
      data.Add(buffer[i]);
    }
  }

  /// <summary>
  /// Changes the line settings, such as the speed of a serial line.
  /// </summary>
  public void Reconfigure(string comLine)
  {
    Configure(comLine, null);
  }

  /// <summary>
  /// True while bytes wait to be read.
  /// </summary>
  public bool HasBytesWaiting()
  {
    if (waiting.Count == 0)
    {
      byte[] buffer = new byte[4096];
      int count = Read(buffer, 0, buffer.Length);
      for (int i = 0; i < count; i++)
      {
        waiting.Add(buffer[i]);
      }
    }
    return waiting.Count > 0;
  }
}
