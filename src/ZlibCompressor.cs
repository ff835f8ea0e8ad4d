/*
 * Compresses and decompresses zlib-format data through Ionic.Zlib's ZlibStream, working on files,
 * streams, byte arrays and strings.
 */
using System.IO;
using Ionic.Zlib;

public static class ZlibCompressor
{
    public static void CompressFile(string file, string target, CompressionLevel level)
    {
        using Stream source = File.OpenRead(file);
        // destination has no using because CompressStream closes it when it disposes the
        // ZlibStream wrapped around it.
        Stream destination = File.Create(target);
        ZlibCompressor.CompressStream(source, ref destination, level);
    }

    public static void CompressStream(Stream source, ref Stream target, CompressionLevel level)
    {
        using (Stream zlib = new ZlibStream(target, CompressionMode.Compress, level))
        {
            // Reads up to 32767 bytes at a time until Read returns 0, so input of any length
            // passes through without being loaded whole.
            byte[] buffer = new byte[32767];
            int count;
            while ((count = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                zlib.Write(buffer, 0, count);
            }
        }
    }

    public static byte[] CompressBytes(byte[] uncompressed)
    {
        return ZlibStream.CompressBuffer(uncompressed);
    }

    public static void CompressFile(string file, string target)
    {
        // This overload holds the whole file and its compressed form in memory at once.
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
        // Rewinding first means source must be seekable, and the whole stream is compressed
        // whatever its current position.
        source.Position = 0L;
        Stream zlib = new ZlibStream(memoryStream, CompressionMode.Compress, level, true);
        byte[] buffer = new byte[255];
        int count;
        while ((count = source.Read(buffer, 0, buffer.Length)) != 0)
        {
            zlib.Write(buffer, 0, count);
        }
        // Closing the ZlibStream writes the zlib trailer; memoryStream is left open for the copy.
        zlib.Close();
        // After WriteTo, the returned copy's position is at its end, so callers must rewind it
        // before reading.
        MemoryStream copy = new MemoryStream();
        memoryStream.WriteTo(copy);
        memoryStream.Close();
        return copy;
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
