using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// Two socat pty pairs, each with the device stand-in on its DEV end: 7 takes any image, 8 only 132 bytes.
public sealed class FlashDevices : IDisposable
{
  public readonly string Dir = Directory.CreateTempSubdirectory("flasher").FullName;
  private readonly List<Process> processes = new List<Process>();

  public FlashDevices()
  {
    string root = AppContext.BaseDirectory;
    // Walks up from the test binaries to the first folder holding stubs/flash_device.py.
    while (!File.Exists(Path.Combine(root, "stubs", "flash_device.py")))
    {
      root = Path.GetDirectoryName(root.TrimEnd('/'));
    }
    // Device 7 takes up to 524288 bytes, device 8 only 132, one block.
    Start("7", 524288, root);
    Start("8", 132, root);
  }

  public string Line(string n)
  {
    // Port path, then baud, parity, data bits and stop bits.
    return Dir + "/COM" + n + ":115200,N,8,1";
  }

  private Process Run(params string[] args)
  {
    ProcessStartInfo info = new ProcessStartInfo(args[0]) { RedirectStandardOutput = true };
    foreach (string arg in args.Skip(1))
    {
      info.ArgumentList.Add(arg);
    }
    Process process = Process.Start(info);
    processes.Add(process);
    return process;
  }

  private void Start(string n, int size, string root)
  {
    string com = Dir + "/COM" + n, dev = Dir + "/DEV" + n;
    Run("socat", "pty,raw,echo=0,link=" + com, "pty,raw,echo=0,link=" + dev);
    // Waits at most 100 × 50 ms = 5 s for socat to create both links.
    for (int i = 0; i < 100 && !(File.Exists(com) && File.Exists(dev)); i++)
    {
      Thread.Sleep(50);
    }
    Process device = Run("python3", root + "/stubs/flash_device.py", dev, Dir + "/received" + n + ".bin",
      "--command", "AT+VER", "--size", size.ToString());
    // The stand-in prints its banner just before it opens the device end.
    device.StandardOutput.ReadLineAsync().Wait(10000);
    Thread.Sleep(300);
  }

  public void Dispose()
  {
    foreach (Process process in processes)
    {
      // Each process is stopped before the folder with its links and output files is deleted.
      process.Kill();
      process.WaitForExit(5000);
      process.Dispose();
    }
    Directory.Delete(Dir, true);
  }
}

/// <summary>
/// Tests in one collection run one at a time, so no two flashes use a device at once.
/// </summary>
[Collection("Console")]
public class FlasherTests : IClassFixture<FlashDevices>
{
  private readonly FlashDevices devices;

  public FlasherTests(FlashDevices devices)
  {
    this.devices = devices;
  }

  private static ScriptEntry Entry(string kind, string command, string reply = "OK", string server = "FlashServer")
  {
    ScriptEntry entry = new ScriptEntry { Kind = kind, ExpectedReply = reply, NameSuffix = "" };
    entry.Server.Name = server;
    entry.Server.Command = command;
    return entry;
  }

  // Whole 132-byte blocks, then their 16-bit sum high byte first.
  private static byte[] Image(int blocks)
  {
    // For 2 blocks: 266 bytes, 264 of data and the 2-byte sum.
    byte[] data = new byte[blocks * 132 + 2];
    for (int i = 0; i < blocks * 132; i++)
    {
      // The byte cast wraps i * 7 into 0..255.
      data[i] = (byte)(i * 7);
    }
    ushort sum = Checksum.GetChecksumU16Bit(data[..^2]);
    data[^2] = (byte)(sum >> 8);
    data[^1] = (byte)sum;
    return data;
  }

  private string Save(byte[] data)
  {
    string path = Path.Combine(devices.Dir, Guid.NewGuid() + ".hex");
    // The image goes to disk as hex text, not raw bytes.
    File.WriteAllText(path, Convert.ToHexString(data));
    return path;
  }

  [Theory]
  [InlineData("7", false, "Full:AT+VER", FlashResult.ErrorNone)]
  [InlineData("7", false, "Full:AT+BAD Full:AT+VER", FlashResult.ErrorCannotTransferFile)]
  // In quiet mode the loop goes on, so the last entry's success leaves no error text.
  [InlineData("7", true, "Full:AT+BAD Full:AT+VER", FlashResult.ErrorNone)]
  [InlineData("7", false, "Part:AT+BAD Full:AT+VER", FlashResult.ErrorNone)]
  [InlineData("9", false, "Full:AT+VER", FlashResult.ErrorCannotOpenComLine)]
  [InlineData("7", false, "Full:AT+VER:OtherServer", FlashResult.ErrorWrongFileType)]
  public void VerifyEntriesAsksTheDeviceForEachFullEntry(string port, bool quiet, string entries, FlashResult expected)
  {
    // Each entry reads Kind:Command or Kind:Command:Server, and the expected reply is always OK.
    List<ScriptEntry> list = entries.Split(' ').Select(e => e.Split(':')).Select(p => Entry(p[0], p[1], "OK", p.Length > 2 ? p[2] : "FlashServer")).ToList();
    Assert.Equal(expected, new FirmwareFlasher(devices.Line(port), quiet).VerifyEntries(list, out string error));
    // Only these two results leave error text; success and a port that cannot open leave it empty.
    Assert.Equal(expected == FlashResult.ErrorCannotTransferFile || expected == FlashResult.ErrorWrongFileType, error != string.Empty);
  }

  [Fact]
  public void FlashSendsTheImageBlocksWithoutTrailer()
  {
    byte[] image = Image(2);
    FlashResult result = new FirmwareFlasher(devices.Line("7"), false).Flash(Save(image), new List<ScriptEntry> { Entry("Full", "AT+VER") }, out string error);
    Assert.True(result == FlashResult.ErrorNone, result + " " + error);
    Assert.Equal(image[..264], File.ReadAllBytes(devices.Dir + "/received7.bin"));
  }

  [Theory]
  // Image faults end the flash before the port is used; port 9 does not exist.
  [InlineData("missing", "9", "Full", "OK", FlashResult.ErrorFileNotFound)]
  [InlineData("length", "9", "Full", "OK", FlashResult.ErrorFileLengthError)]
  [InlineData("trailer", "9", "Full", "OK", FlashResult.ErrorChecksumMismatch)]
  [InlineData("", "7", "Part", "OK", FlashResult.ErrorWrongFileType)]
  [InlineData("", "7", "Full", "NO", FlashResult.ErrorUnexpectedResponse)]
  // Device 8 takes one block and refuses the second.
  [InlineData("", "8", "Full", "OK", FlashResult.ErrorBlockNotAcknowledged)]
  public void FlashStopsAtTheFirstFault(string fault, string port, string kind, string reply, FlashResult expected)
  {
    // 133 bytes cannot split into whole 132-byte blocks plus a 2-byte sum.
    byte[] image = fault == "length" ? new byte[133] : Image(2);
    if (fault == "trailer")
    {
      // One flipped bit makes the stored sum disagree with the data.
      image[^1] ^= 1;
    }
    string path = fault == "missing" ? devices.Dir + "/none.hex" : Save(image);
    FlashResult result = new FirmwareFlasher(devices.Line(port), false).Flash(path, new List<ScriptEntry> { Entry(kind, "AT+VER", reply) }, out string error);
    Assert.Equal(expected, result);
    // Every fault, unlike a port failure during VerifyEntries, leaves error text.
    Assert.NotEqual(string.Empty, error);
  }
}
