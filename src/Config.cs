using System.Collections.Generic;

/// <summary>
/// Reads a setting: the value under key, else the default.
/// </summary>
public static class Config
{
  public static int Get(Dictionary<string, string> settings, string key, int defaultValue)
  {
    string value;
    if (settings != null && settings.TryGetValue(key, out value))
    {
      return int.Parse(value);
    }
    return defaultValue;
  }

  public static string Get(Dictionary<string, string> settings, string key, string defaultValue)
  {
    string value;
    if (settings != null && settings.TryGetValue(key, out value))
    {
      return value;
    }
    return defaultValue;
  }
}
