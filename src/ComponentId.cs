/// <summary>
/// A 16-bit component id. Made from text, decimal digits give the id; any other text is kept as
/// the name of component 0.
/// </summary>
public sealed class ComponentId
{
  private ushort id;
  private string name;

  public ComponentId(ushort id)
  {
    this.id = id;
  }

  public string GetName()
  {
    return name ?? id.ToString();
  }

  public override string ToString()
  {
    return GetName();
  }

  public static explicit operator ComponentId(ushort id)
  {
    return new ComponentId(id);
  }

  public static explicit operator ComponentId(string text)
  {
    ushort id;
    if (ushort.TryParse(text, out id))
    {
      return new ComponentId(id);
    }
    ComponentId named = new ComponentId(0);
    named.name = text;
    return named;
  }

  public static explicit operator ushort(ComponentId component)
  {
    return component.id;
  }
}
