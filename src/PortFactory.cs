public static class PortFactory
{
  /// <summary>
  /// The serial link of a line such as "COM3:115200,N,8,1", not yet open.
  /// </summary>
  public static ConnectionBase Create(string comLine)
  {
    return new SerialLink(comLine);
  }
}
