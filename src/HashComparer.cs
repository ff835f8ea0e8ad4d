/// <summary>
/// Compares a device reply with the expected text, ignoring white space and line ends around them.
/// </summary>
public static class HashComparer
{
  public static bool Matches(string received, string expected)
  {
    return received.Trim() == expected.Trim();
  }
}
