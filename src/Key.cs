/// <summary>
/// A key of KeyValueStore; GetName() is its dictionary text.
/// </summary>
public sealed class Key
{
  private string name;

  public Key(string name)
  {
    this.name = name;
  }

  public string GetName()
  {
    return name;
  }
}
