using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// The flasher's command port: sends a command line over a serial link and returns the reply line.
/// </summary>
public sealed class HexFileReader
{
  private const int ReplyTimeoutMs = 2000;

  private ConnectionBase link;

  public void Open(string comLine)
  {
    link = PortFactory.Create(comLine);
    link.Connect();
  }

  /// <summary>
  /// Sends command, as text ended by a carriage return or, when hexCommand is set, as the bytes its
  /// hex text gives, and returns the reply up to its line feed, without the line end unless
  /// keepLineEnd is set. A reply that does not end in time is returned as it stands, and error says
  /// so.
  /// </summary>
  public List<byte> SendCommand(string command, bool hexCommand, bool keepLineEnd, out string error)
  {
    error = string.Empty;
    byte[] bytes = hexCommand ? ByteConverter.AsciiHexToBytes(command) : ByteConverter.AsciiToBytes(command + "\r");
    link.Send(bytes, 0, bytes.Length);
    List<byte> reply = new List<byte>();
    DateTime start = DateTime.Now;
    while (!reply.Contains((byte)'\n'))
    {
      if (DateTime.Now.Subtract(start).TotalMilliseconds > ReplyTimeoutMs)
      {
        error = "No reply to " + command;
        return reply;
      }
      if (link.HasBytesWaiting())
      {
        link.Receive(reply);
      }
      else
      {
        Thread.Sleep(1);
      }
    }
    if (!keepLineEnd)
    {
      reply.RemoveAll(b => b == '\r' || b == '\n');
    }
    return reply;
  }

  public void Close()
  {
    if (link != null)
    {
      link.Disconnect();
    }
  }
}
