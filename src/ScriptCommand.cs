/// <summary>
/// The server of a script entry (ajs, "FlashServer") and the command sent to check it (ajt).
/// </summary>
public sealed class ScriptCommand
{
  public string ajs;
  public string ajt;
}
