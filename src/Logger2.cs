using System;
using System.IO;

/// <summary>
/// The program's log: lines go to a file named after the log name in the temp folder, never to
/// standard output.
/// </summary>
public static class Logger2
{
  public enum LogLevel
  {
    Debug,
    Error
  }

  private static readonly object gate = new object();
  private static string path = Path.Combine(Path.GetTempPath(), "Program.log");

  public static void Start(string name)
  {
    lock (gate)
    {
      path = Path.Combine(Path.GetTempPath(), name + ".log");
    }
  }

  public static void Write(LogLevel level, string text)
  {
    lock (gate)
    {
      File.AppendAllText(path, DateTime.Now.ToString("o") + " " + level + " " + text + Environment.NewLine);
    }
  }

  public static void Trace(string text)
  {
    Write(LogLevel.Debug, text);
  }

  public static void Error(string text)
  {
    Write(LogLevel.Error, text);
  }
}
