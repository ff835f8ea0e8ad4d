/// <summary>
/// Stand-in for the program's hidden string table: the original texts are not decoded here. Each id
/// gives '#', the id's decimal digits written as the letters g to p (its minus sign as q), and '#',
/// so every text differs from the others, is no part of another, is lower case and holds no hex
/// digit, white space or '$'.
/// </summary>
public static class StringTable
{
  public const string Int261287 = "261287";
  public const string Int261288 = "261288";
  public const string Int261427 = "261427";
  public const string LabelStart = "labelstart";

  public static string Get(int id)
  {
    char[] text = id.ToString().ToCharArray();
    for (int i = 0; i < text.Length; i++)
    {
      text[i] = text[i] == '-' ? 'q' : (char)('g' + (text[i] - '0'));
    }
    return "#" + new string(text) + "#";
  }
}
