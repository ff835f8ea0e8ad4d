/// <summary>
/// One entry of a firmware script: its kind ("Full"), the server and command, the reply expected
/// from the device and the suffix of the name sent for it.
/// </summary>
public sealed class ScriptEntry
{
  public string Kind;
  public ScriptCommand Server = new ScriptCommand();
  public string ExpectedReply;
  public string NameSuffix;
}
