using System.IO;
using Ionic.Zlib;

public static class ZlibCompressor
{
    public static void CompressFile(string file, string target, CompressionLevel level)
    {
        using Stream stream = File.OpenRead(file);
        Stream stream2 = File.Create(target);
        ZlibCompressor.CompressStream(stream, ref stream2, level);
    }

    /// <summary>
    /// Reads source to its end in 32767-byte chunks. Disposing the ZlibStream writes the zlib
    /// trailer and also closes target.
    /// </summary>
    public static void CompressStream(Stream source, ref Stream target, CompressionLevel level)
    {
        using (Stream stream = new ZlibStream(target, CompressionMode.Compress, level))
        {
            byte[] array = new byte[32767];
            int num;
            while ((num = source.Read(array, 0, array.Length)) != 0)
            {
                stream.Write(array, 0, num);
            }
        }
    }

    public static byte[] CompressBytes(byte[] uncompressed)
    {
        return ZlibStream.CompressBuffer(uncompressed);
    }

    /// <summary>
    /// Holds the whole file in memory, unlike the stream-based overload.
    /// </summary>
    public static void CompressFile(string file, string target)
    {
        byte[] buffer = FileIO.ReadAllBytes(file);
        buffer = ZlibStream.CompressBuffer(buffer);
        FileIO.WriteAllBytes(buffer, target);
    }

    public static byte[] CompressString(string uncompressed)
    {
        return ZlibStream.CompressString(uncompressed);
    }

    public static MemoryStream CompressToMemory(Stream source, CompressionLevel level)
    {
        MemoryStream memoryStream = new MemoryStream();
        // Rewinds source first, so it must be seekable.
        source.Position = 0L;
        Stream stream = new ZlibStream(memoryStream, CompressionMode.Compress, level, true);
        byte[] array = new byte[255];
        int num;
        while ((num = source.Read(array, 0, array.Length)) != 0)
        {
            stream.Write(array, 0, num);
        }
        // Closing the ZlibStream writes the zlib trailer; memoryStream is left open for the copy.
        stream.Close();
        // The returned stream is left positioned at its end; callers must rewind before reading.
        MemoryStream memoryStream2 = new MemoryStream();
        memoryStream.WriteTo(memoryStream2);
        memoryStream.Close();
        return memoryStream2;
    }

    public static byte[] DecompressBytes(byte[] compressed)
    {
        return ZlibStream.UncompressBuffer(compressed);
    }

    public static void DecompressFile(string file, string target)
    {
        byte[] buffer = FileIO.ReadAllBytes(file);
        buffer = ZlibStream.UncompressBuffer(buffer);
        FileIO.WriteAllBytes(buffer, target);
    }
}
