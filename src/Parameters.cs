using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Fixed component ids, data and identity names that MessageTranslator sends, read from the
/// settings file Parameters.ini beside the program ("key=value" lines).
/// </summary>
public static class Parameters
{
  public enum Listener : ushort
  {
  }

  public enum FixedRequest
  {
  }

  public enum ValueType : ushort
  {
    INT8 = 2,
    INT16 = 3
  }

  private static Dictionary<string, string> settings;

  private static string Setting(string key)
  {
    if (settings == null)
    {
      Dictionary<string, string> read = new Dictionary<string, string>();
      foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Parameters.ini")))
      {
        int split = line.IndexOf('=');
        if (split > 0 && !line.StartsWith("#"))
        {
          read[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
        }
      }
      settings = read;
    }
    return settings[key];
  }

  /// <summary>
  /// The component id of a fixed request.
  /// </summary>
  public static ushort GetComponent(FixedRequest which)
  {
    return ushort.Parse(Setting("component." + (int)which));
  }

  /// <summary>
  /// The hex data of a fixed request.
  /// </summary>
  public static string GetData(FixedRequest which)
  {
    return Setting("data." + (int)which);
  }

  /// <summary>
  /// The identity names an IDENTITY frame asks for.
  /// </summary>
  public static string[] GetIdentities()
  {
    return Setting("identities").Split(',');
  }
}
