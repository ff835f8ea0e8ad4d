/// <summary>
/// One entry of a firmware script: ajv its kind ("Full"), ajw the server and command, ajx the
/// reply expected from the device, ajy the suffix of the name sent for it.
/// </summary>
public sealed class ScriptEntry
{
  public string ajv;
  public ScriptCommand ajw = new ScriptCommand();
  public string ajx;
  public string ajy;
}
