public static class FileIO
{
  public static byte[] ReadAllBytes(string path)
  {
    return System.IO.File.ReadAllBytes(path);
  }

  /// <summary>
  /// Data comes first, then path: the reverse of File.WriteAllBytes.
  /// </summary>
  public static void WriteAllBytes(byte[] data, string path)
  {
    System.IO.File.WriteAllBytes(path, data);
  }
}
