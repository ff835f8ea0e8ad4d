using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Ionic.Zlib;
using Xunit;

public class StorageTests
{
  // Larger than CompressStream's 32767-byte chunk, so its read loop turns more than once.
  static readonly byte[] Data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Range(0, 20000).Select(i => i % 97 + ",")));

  [Fact]
  public void EveryCompressedFormDecompressesToItsInput()
  {
    // Data is 57930 bytes: 206 full runs of "0," to "96," (281 bytes each) plus 44 more.
    Assert.Equal(Data, ZlibCompressor.DecompressBytes(ZlibCompressor.CompressBytes(Data)));
    Assert.Equal(Encoding.UTF8.GetBytes("zlib string"), ZlibCompressor.DecompressBytes(ZlibCompressor.CompressString("zlib string")));

    string dir = Directory.CreateTempSubdirectory().FullName;
    try
    {
      string src = Path.Combine(dir, "in"), z = Path.Combine(dir, "z"), back = Path.Combine(dir, "back");
      File.WriteAllBytes(src, Data);
      ZlibCompressor.CompressFile(src, z);
      // The repeating text must pack to under half its size.
      Assert.True(new FileInfo(z).Length < Data.Length / 2);
      ZlibCompressor.DecompressFile(z, back);
      Assert.Equal(Data, File.ReadAllBytes(back));
      ZlibCompressor.CompressFile(src, z, CompressionLevel.BestCompression);
      // Opening with FileShare.None fails if CompressFile still holds the source.
      File.Open(src, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose(); // source closed again
      ZlibCompressor.DecompressFile(z, back);
      Assert.Equal(Data, File.ReadAllBytes(back));
    }
    finally { Directory.Delete(dir, true); }

    var target = new MemoryStream();
    // CompressStream takes its target by ref, so it needs a Stream variable.
    Stream t = target;
    ZlibCompressor.CompressStream(new MemoryStream(Data), ref t, CompressionLevel.Default);
    Assert.Equal(Data, ZlibCompressor.DecompressBytes(target.ToArray()));

    // CompressToMemory rewinds its source itself.
    var source = new MemoryStream(Data) { Position = 500 };
    MemoryStream packed = ZlibCompressor.CompressToMemory(source, CompressionLevel.BestSpeed);
    // Set to the start before reading, wherever CompressToMemory left it.
    packed.Position = 0;
    var unpacked = new MemoryStream();
    using (var zs = new ZlibStream(packed, CompressionMode.Decompress)) zs.CopyTo(unpacked);
    Assert.Equal(Data, unpacked.ToArray());
  }

  [Fact]
  public void KeyValueStoreFindKeyPrefersTheExactValue()
  {
    var s = new KeyValueStore();
    s.Add(new Key("lower"), "abc");
    s.Add(new Key("upper"), "ABC");
    s.Add(new Key("mixed"), "Xy");
    Assert.Equal("ABC", s.Get(new Key("upper")));
    Assert.True(s.ContainsKey(new Key("mixed")));
    // Keys, key list and values all keep insertion order.
    Assert.Equal(new[] { "lower", "upper", "mixed" }, s.GetKeys());
    Assert.Equal(new[] { "lower", "upper", "mixed" }, s.GetKeyList());
    Assert.Equal(new[] { "abc", "ABC", "Xy" }, s.GetValues());

    // An exact value match wins over a case-blind one: "ABC" gives upper, not lower, and "xY"
    // matches "Xy" only ignoring case.
    Assert.Equal("upper", s.FindKey("ABC"));
    Assert.Equal("mixed", s.FindKey("xY"));
    // No match throws IndexOutOfRangeException, not KeyNotFoundException.
    var e = Assert.Throws<IndexOutOfRangeException>(() => s.FindKey("none"));
    Assert.Equal(StringTable.Get(-348944011), e.Message);
    // Adding an existing key throws rather than replacing its value.
    Assert.Throws<ArgumentException>(() => s.Add(new Key("upper"), "other"));
  }

  [Fact]
  public void EncryptedFileStoreReadsBackOnlyWithTheSameKeys()
  {
    string f = Path.GetTempFileName(), missing = f + ".none";
    try
    {
      var a = new EncryptedFileStore();
      a.DeriveKeys("4711", "00:1A:2B:3C:4D:5E");
      Assert.True(a.SaveToFile(f, "secret value"));
      // Strips the fixed text around the digits so only hex remains.
      string hex = File.ReadAllText(f).Replace(StringTable.Get(-348941936), "");
      Assert.Equal(40, hex.Length); // "12345678" + 12 characters, two hex digits each
      Assert.True(hex.All(Uri.IsHexDigit));

      var b = new EncryptedFileStore();
      b.DeriveKeys("4711", "00:1A:2B:3C:4D:5E");
      Assert.Equal("secret value", b.LoadFromFile(f));
      // A missing file loads as an empty string, without throwing.
      Assert.Equal("", b.LoadFromFile(missing));

      var c = new EncryptedFileStore();
      c.DeriveKeys("4799", "00:1A:2B:3C:4D:5E");
      // A different first key reads back empty, not garbled.
      Assert.Equal("", c.LoadFromFile(f));

      // This save returns false and leaves no file behind.
      Assert.False(a.SaveToFile(missing, ""));
      Assert.False(File.Exists(missing));
    }
    finally { File.Delete(f); }
  }

  [Fact]
  public void AesCtrIsAesOfTheCountedUpBlock()
  {
    byte[] key = Enumerable.Range(1, 16).Select(i => (byte)(i * 37)).ToArray();
    // The last two bytes are 0xFF, so the first increment carries through both into byte 13.
    byte[] ctr = Enumerable.Range(0, 16).Select(i => (byte)(i < 14 ? i * 3 : 0xFF)).ToArray();
    using Aes aes = Aes.Create();
    aes.Key = key;
    var ks = new List<byte>();
    byte[] c = (byte[])ctr.Clone();
    for (int block = 0; block < 5; block++)
    {
      ks.AddRange(aes.EncryptEcb(c, PaddingMode.None));
      // Big-endian increment of the 16-byte counter, carrying while a byte wraps to 0.
      for (int i = 15; i >= 0 && ++c[i] == 0; i--) { }
    }

    var cipher = new AesCtrCipher();
    cipher.SetKey(key);
    cipher.SetKeyB(ctr);
    // Offset 21 is 5 bytes into the second block, so the first output block is partial.
    cipher.SeekStreamB(21);
    cipher.ProcessB(new byte[40], 40, out byte[] stream);
    Assert.Equal(ks.Skip(21).Take(40), stream);
    // A second call continues at 61 = 21 + 40.
    cipher.ProcessB(new byte[5], 5, out stream);
    Assert.Equal(ks.Skip(61).Take(5), stream);

    byte[] plain = Encoding.ASCII.GetBytes("counter mode round trip");
    cipher.SetKeyB(ctr);
    cipher.SeekStreamB(21);
    cipher.ProcessB(plain, plain.Length, out byte[] sealedText);
    // The A and B sides keep separate counters, so each needs its own key and seek.
    cipher.SetKeyA(ctr);
    cipher.SeekStreamA(21);
    Assert.Equal(plain.Length, cipher.ProcessA(sealedText, sealedText.Length, out byte[] opened));
    Assert.Equal(plain, opened);
  }
}
