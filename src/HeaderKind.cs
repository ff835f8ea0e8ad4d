/// <summary>
/// The kind of a header; a kind that names an operation overrides the frame's.
/// </summary>
public sealed class HeaderKind
{
  private string kind;

  public HeaderKind(string kind)
  {
    this.kind = kind;
  }

  public string GetName()
  {
    return kind;
  }
}
