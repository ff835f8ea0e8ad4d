using System.Collections.Generic;
using System.IO.Ports;
using System.Text.RegularExpressions;

/// <summary>
/// A serial line, given as "COM3:115200,N,8,1": the port name before the colon, then its speed.
/// On Linux the port name is opened as a path.
/// </summary>
public sealed class SerialLink : ConnectionBase
{
  private SerialPort port;

  public SerialLink(string comLine)
  {
    port = new SerialPort(comLine.Substring(0, comLine.IndexOf(':')), Speed(comLine), Parity.None, 8, StopBits.One);
  }

  /// <summary>
  /// The speed is the number that ends the line or stands before its ",N,8,1".
  /// </summary>
  private static int Speed(string comLine)
  {
    return int.Parse(Regex.Match(comLine, @"(\d+)(,N,8,1)?$").Groups[1].Value);
  }

  public override string GetName()
  {
    return port.PortName;
  }

  public override string GetLogName()
  {
    return "SerialLink";
  }

  public override bool IsNetworkLink()
  {
    return false;
  }

  public override bool IsSerialLink()
  {
    return true;
  }

  public override bool IsActive()
  {
    return port.IsOpen;
  }

  protected override void Open()
  {
    port.Open();
    OnConnectionChanged(ConnectionEvent.CONNECTED);
  }

  protected override void SetTimeout(int timeoutMs)
  {
    port.ReadTimeout = timeoutMs;
    port.WriteTimeout = timeoutMs;
  }

  protected override void OpenWithPort(int portNumber)
  {
    port.PortName = "COM" + portNumber;
    Open();
  }

  protected override void Write(byte[] buffer, int offset, int count)
  {
    port.Write(buffer, offset, count);
  }

  /// <summary>
  /// Takes only the bytes that have arrived, so it never waits.
  /// </summary>
  protected override int Read(byte[] buffer, int offset, int count)
  {
    int available = System.Math.Min(count, port.BytesToRead);
    return available == 0 ? 0 : port.Read(buffer, offset, available);
  }

  protected override void Close()
  {
    if (port.IsOpen)
    {
      port.Close();
      OnConnectionChanged(ConnectionEvent.DISCONNECTED);
    }
  }

  protected override void Configure(string comLine, Dictionary<string, string> settings)
  {
    port.BaudRate = Speed(comLine);
  }
}
