/// <summary>
/// Holds six text fields of a record, each an empty string by default. The copy constructor shares
/// the same string references, and both Label overloads read or set Title.
/// </summary>
public sealed class TextRecord
{
    public string Title;

    public string Subtitle;

    public string Author;

    public string Publisher;

    public string Description;

    public string Notes;

    public TextRecord()
    {
        this.Title = string.Empty;
        this.Subtitle = string.Empty;
        this.Author = string.Empty;
        this.Publisher = string.Empty;
        this.Description = string.Empty;
        this.Notes = string.Empty;
    }

    /// <summary>
    /// Throws NullReferenceException if other is null.
    /// </summary>
    public TextRecord(TextRecord other)
    {
        this.Title = other.Title;
        this.Subtitle = other.Subtitle;
        this.Author = other.Author;
        this.Publisher = other.Publisher;
        this.Description = other.Description;
        this.Notes = other.Notes;
    }

    public string Label()
    {
        return this.Title;
    }

    public void Label(string s)
    {
        this.Title = s;
    }
}
