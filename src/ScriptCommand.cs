/// <summary>
/// The server of a script entry ("FlashServer") and the command sent to check it.
/// </summary>
public sealed class ScriptCommand
{
  public string Name;
  public string Command;
}
