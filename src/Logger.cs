/// <summary>
/// Writes to the same log as Logger2.
/// </summary>
public static class Logger
{
  public static void AddMessage(string text)
  {
    Logger2.Trace(text);
  }
}
