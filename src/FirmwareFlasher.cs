/*
 * Checks and uploads a firmware image to a device over a serial line. VerifyEntries sends each
 * script entry's command through pCommPort and checks the reply. Flash decodes the image file into
 * pFirmwareStream and checks its length and trailing 16-bit checksum. Over a pSerialPort
 * connection it creates, Flash then announces each script entry, switches the baud rate, sends
 * fragment headers and finally sends the image in 134-byte packets, waiting for an acknowledgement
 * byte after each step. WriteConfiguration, WriteImage and the private upload helpers use the
 * pSerialPort and pFirmwareStream that Flash sets up, so they only work once Flash has reached
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

// This class handles the details of firmware upload to a server device over serial interface.
public sealed class FirmwareFlasher
{
    // Private member declarations.
    private string pComLine;
    /// <summary>
    /// When set, VerifyEntries prints the command-mode banner and carries on after a failed command
    /// or an exception instead of returning an error.
    /// </summary>
    private bool pQuietMode;
    /// <summary>
    /// Serial connection for the upload steps. It is null until Flash calls PortFactory.Create, so
    /// every upload helper depends on Flash having run up to that point.
    /// </summary>
    private ConnectionBase pSerialPort;
    /// <summary>
    /// Decoded image. Its length must be 2 plus a multiple of 132, and its last two bytes are a
    /// big-endian checksum of the rest.
    /// </summary>
    private MemoryStream pFirmwareStream;
    /// <summary>
    /// Used for VerifyEntries' command exchange and for Flash's trial open of the port named in
    /// pComLine.
    /// </summary>
    private HexFileReader pCommPort = new HexFileReader();

    public FirmwareFlasher(string ComLine, bool QuietMode)
    {
        this.pComLine = ComLine;
        this.pQuietMode = QuietMode;
    }

    /// <summary>
    /// Returns true only when the reply, read as ASCII, matches sResponse through
    /// HashComparer.Matches. On a mismatch, args carries the received and expected text. Any
    /// exception is logged and becomes false.
    /// </summary>
    private bool SendCommand(string sToSend, string sResponse, out string args)
    {
        Logger2.Write(Logger2.LogLevel.Debug, "Sending " + sToSend);
        args = string.Empty;
        List<byte> bytesReceived = null;
        string sReceived = null;
        try
        {
            bytesReceived = this.pCommPort.SendCommand(sToSend, false, false, out args);
            sReceived = ByteConverter.BytesToAscii(bytesReceived.ToArray());
            Logger2.Write(Logger2.LogLevel.Debug, "RECEIVED: [" + sReceived + "] Expected: [" + sResponse + "]");
            if (HashComparer.Matches(sReceived, sResponse))
            {
                return true;
            }
            args = "Unexpected Result: [" + sReceived + "] Expected: [" + sResponse;
            return false;
        }
        catch (Exception ex)
        {
            Logger2.Write(Logger2.LogLevel.Error, ex.Message);
        }
        return false;
    }

    /// <summary>
    /// Only entries of Kind "Full" are checked; all others are skipped. A Full entry whose server
    /// is not FlashServer ends the check with ErrorWrongFileType before any further command is
    /// sent.
    /// </summary>
    public FlashResult VerifyEntries(List<ScriptEntry> fwFile, out string error)
    {
        error = string.Empty;

        // Open the com port.
        try
        {
            this.pCommPort.Open(this.pComLine);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            return FlashResult.ErrorCannotOpenComLine;
        }

        Logger2.Write(Logger2.LogLevel.Debug, "Putting module into command mode using AT+PCTL");
        if (this.pQuietMode)
        {
            Console.WriteLine("Entering command mode for Flash Server Port");
            Console.WriteLine("'AT+PCTL'");
            Console.WriteLine();
        }

        // Check each entry against the device.
        try
        {
            foreach (ScriptEntry entry in fwFile)
            {
                if (entry.Kind == "Full")
                {
                    if (entry.Server.Name != "FlashServer")
                    {
                        error = "This file does not appear to be a Flash Server file";
                        return FlashResult.ErrorWrongFileType;
                    }
                    bool bReturn = this.SendCommand(entry.Server.Command, entry.ExpectedReply, out error);
                    if (!bReturn)
                    {
                        Console.WriteLine(error);
                        // A failed reply returns ErrorCannotTransferFile at once unless pQuietMode
                        // is set, in which case the remaining entries are still sent.
                        if (!this.pQuietMode)
                        {
                            return FlashResult.ErrorCannotTransferFile;
                        }
                    }
                }
            }
        }
        catch (Exception ex2)
        {
            Console.WriteLine("Unexpected Error Failed To Upload Firmware");
            Console.WriteLine();
            // In quiet mode the exception is only reported, and the method falls through to
            // ErrorNone.
            if (!this.pQuietMode)
            {
                Console.WriteLine(ex2.Message);
                return FlashResult.ErrorCannotTransferFile;
            }
        }
        finally
        {
            // Runs on every exit after the port has opened, including the early returns inside the
            // loop.
            Logger2.Write(Logger2.LogLevel.Debug, "Closing Valrano Com port");
            this.pCommPort.Close();
        }
        return FlashResult.ErrorNone;
    }

    // This method uploads a firmware image to the server device over serial interface.
    public FlashResult Flash(string imagePath, List<ScriptEntry> fileList, out string errorMessage)
    {
        FlashResult result = FlashResult.ErrorNone;
        errorMessage = string.Empty;
        if (!File.Exists(imagePath))
        {
            errorMessage = imagePath + StringTable.Get(-348931081);
            return FlashResult.ErrorFileNotFound;
        }
        Logger2.Write(Logger2.LogLevel.Debug, StringTable.Get(-348977663));
        string loadMessage;
        result = this.LoadImage(imagePath, out loadMessage);
        if (result != FlashResult.ErrorNone)
        {
            errorMessage = StringTable.Get(-348977614) + imagePath;
            return result;
        }

        // If CompareHeaders fails, the stream is closed here. A LoadImage failure has already
        // closed it inside LoadImage.
        result = this.CompareHeaders();
        if (result != FlashResult.ErrorNone)
        {
            errorMessage = StringTable.Get(-348977617);
            this.pFirmwareStream.Close();
            return result;
        }

        Logger2.Write(Logger2.LogLevel.Debug, StringTable.Get(-348977590));
        Logger2.Write(Logger2.LogLevel.Debug, StringTable.Get(-348977539));
        // The finally closes the port straight after it opens, so this only confirms the line can
        // be opened before the upload connection is made.
        try
        {
            try
            {
                this.pCommPort.Open(this.pComLine);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return FlashResult.ErrorCannotOpenComLine;
            }
        }
        finally
        {
            this.pCommPort.Close();
        }

        // Create the serial port.
        this.pSerialPort = PortFactory.Create(this.pComLine);
        // From here on, each failure path closes the stream and disconnects. An exception from
        // UploadFile, such as the ArgumentException from SetTelegBaud, is rethrown after that
        // cleanup.
        this.pSerialPort.Connect();
        try
        {
            result = this.UploadFile(fileList, out errorMessage);
        }
        catch (Exception)
        {
            this.pFirmwareStream.Close();
            this.pSerialPort.Disconnect();
            throw;
        }
        if (result != FlashResult.ErrorNone)
        {
            this.pFirmwareStream.Close();
            this.pSerialPort.Disconnect();
            return result;
        }

        // The fragment headers must be acknowledged before WriteImage sends any block.
        if (!this.WriteConfiguration())
        {
            this.pSerialPort.Disconnect();
            this.pFirmwareStream.Close();
            errorMessage = StringTable.Get(-348977521);
            return FlashResult.ErrorCannotConfigure;
        }

        result = this.WriteImage(out errorMessage);
        this.pFirmwareStream.Close();
        this.pSerialPort.Disconnect();
        return result;
    }

    // Reads the image file into the firmware stream.
    private FlashResult LoadImage(string imagePath, out string errorMessage)
    {
        errorMessage = string.Empty;
        HexCodec codec = new HexCodec();
        codec.SetSkipSeparators(true);
        codec.SetRefuseOddDigits(true);
        codec.SetRewind(true);
        codec.SetKey(ByteConverter.AsciiHexToBytes(StringTable.Get(-348932841)));
        try
        {
            this.pFirmwareStream = new MemoryStream();
            // The field is passed by ref, so the codec may replace the stream instance it holds.
            // Any exception here becomes ErrorCannotReadFile.
            codec.Load(imagePath, ref this.pFirmwareStream, true);
            errorMessage = codec.GetMessage();
        }
        catch (Exception)
        {
            this.pFirmwareStream.Close();
            return FlashResult.ErrorCannotReadFile;
        }
        return FlashResult.ErrorNone;
    }

    //  This method checks the validity of the file checksum.
    private FlashResult CompareHeaders()
    {
        long fileLength = this.pFirmwareStream.Length;
        // Valid lengths are 2 plus a multiple of 132. For example, 266 = 2 + 2 * 132 passes, 265
        // fails, and 2 passes with no data blocks.
        if (fileLength < 2L || 0L != (fileLength - 2L) % 132L)
        {
            return FlashResult.ErrorFileLengthError;
        }
        ushort calculatedHeader = Checksum.GetChecksumU16Bit(ref this.pFirmwareStream, 0, fileLength - 2L);
        this.pFirmwareStream.Position = fileLength - 2L;
        // The stored value is big-endian: trailing bytes 18 and 52 give 18 * 256 + 52 = 4660. This
        // leaves Position at the end of the stream, which WriteImage resets.
        ushort readHeader = (ushort)(((byte)this.pFirmwareStream.ReadByte() << 8) | (byte)this.pFirmwareStream.ReadByte());
        if (readHeader != calculatedHeader)
        {
            return FlashResult.ErrorChecksumMismatch;
        }
        return FlashResult.ErrorNone;
    }

    private void SetTelegBaud(int baudRate)
    {
        // Regular expression used to test for correct serial comms parameter format.
        Regex regex = new Regex("COM[0-9]+:[0-9]+,N,8,1");
        // Only the matched part of pComLine is replaced, and pComLine itself is left unchanged.
        // Only the open port is reconfigured.
        Match match = regex.Match(this.pComLine);

        // If correct set up for serial line then perform the required replace operation.
        if (match.Success)
        {
            string newComLine = regex.Replace(this.pComLine, StringTable.Get(-348977453) + baudRate.ToString());
            this.pSerialPort.Reconfigure(newComLine);
            return;
        }
        // Flash closes the port and the image stream and throws this on, so it leaves Flash as an exception.
        throw new ArgumentException("Serial Argument is unaccepted format for baud rate.");
    }

    // This method announces each firmware package to the target device and prepares it for upload.
    private FlashResult UploadFile(List<ScriptEntry> fileList, out string errorMessage)
    {
        errorMessage = string.Empty;
        Logger2.Write(Logger2.LogLevel.Debug, "Upload all firmware in list.");
        bool bReturnStatus;
        // An empty list sends no names and goes straight to the baud switch. Any entry that is not
        // a Full FlashServer entry stops the whole upload.
        foreach (ScriptEntry entry in fileList)
        {
            if (entry.Kind == "Full" && entry.Server.Name == "FlashServer")
            {
                string fileName = entry.Server.Name;
                if (!string.IsNullOrEmpty(entry.NameSuffix))
                {
                    // The name sent is "FlashServer", or "FlashServer-" followed by the suffix when
                    // the suffix is not empty.
                    fileName = fileName + "-" + entry.NameSuffix;
                }
                Logger2.Write(Logger2.LogLevel.Debug, "Uploading " + fileName);
                this.UploadString(fileName);
            }
            else
            {
                Logger2.Write(Logger2.LogLevel.Error, StringTable.Get(-348977833) + entry.Kind + StringTable.Get(-348977799) + entry.Server.Name);
                errorMessage = StringTable.Get(-348977817) + entry.Kind + StringTable.Get(-348977799) + entry.Server.Name;
                return FlashResult.ErrorWrongFileType;
            }
            Logger2.Write(Logger2.LogLevel.Debug, StringTable.Get(-348977759));
            string response = string.Empty;
            // The fixed 3 s wait gives the device time to reply. Everything already buffered is
            // then drained, so bytes arriving after the drain are not part of response.
            Thread.Sleep(3000);
            while (this.pSerialPort.HasBytesWaiting())
            {
                List<byte> bytesReturned = new List<byte>();
                this.pSerialPort.Receive(bytesReturned);
                response += ByteConverter.BytesToAscii(bytesReturned.ToArray());
            }
            Logger2.Write(Logger2.LogLevel.Debug, StringTable.Get(-348977697) + response + "] Expected: [" + entry.ExpectedReply);
            if (!HashComparer.Matches(response, entry.ExpectedReply))
            {
                Logger2.Write(Logger2.LogLevel.Error, "Unexpected Result: [" + response + "] Expected: [" + entry.ExpectedReply);
                errorMessage = "Unexpected Result: [" + response + "] Expected: [" + entry.ExpectedReply;
                return FlashResult.ErrorUnexpectedResponse;
            }
            Logger2.Write(Logger2.LogLevel.Debug, StringTable.Get(-348977671));
        }
        Thread.Sleep(150);
        Logger2.Write(Logger2.LogLevel.Debug, "Switching To Upload Mode.");
        // After the entry announcements, the line is switched to 38400 baud. Then the single-byte
        // mode commands 5 and 72 are sent, each needing an acknowledgement within 300 ms.
        this.SetTelegBaud(38400);
        Thread.Sleep(150);
        Logger2.Write(Logger2.LogLevel.Debug, "Upload Zero Flag.");
        byte[] uploadFlag = new byte[]
        {
            5
        };
        this.UploadByte(uploadFlag, 1);
        bReturnStatus = this.GetAckNack(300);
        if (!bReturnStatus)
        {
            errorMessage = "Failed To Receive ACK";
            return FlashResult.ErrorCannotStartUpload;
        }
        Logger2.Write(Logger2.LogLevel.Debug, "Switching To Compare Mode.");
        byte[] compareByte = new byte[]
        {
            72
        };
        this.UploadByte(compareByte, 1);
        bReturnStatus = this.GetAckNack(300);
        if (!bReturnStatus)
        {
            errorMessage = "Failed To Receive ACK";
            return FlashResult.ErrorCannotStartCompare;
        }
        return FlashResult.ErrorNone;
    }

    // Sends a header for each memory fragment covered by the image, then the end header.
    public bool WriteConfiguration()
    {
        // The fragment sizes total 524288 bytes: eight of 4096, one of 32768 and seven of 65536.
        uint[] sizeArray = new uint[]
        {
            4096u,
            4096u,
            4096u,
            4096u,
            4096u,
            4096u,
            4096u,
            4096u,
            32768u,
            65536u,
            65536u,
            65536u,
            65536u,
            65536u,
            65536u,
            65536u
        };
        byte[] fragHeaderByte = new byte[4];
        uint totalRead = 0u;
        Logger2.Write(Logger2.LogLevel.Debug, StringTable.Get(-348977987));
        // A header is sent for fragment i while the sizes before it add up to less than the image
        // length, with at most 16 headers. For example, a 266-byte image gets only fragment 0, and
        // a 5000-byte image gets fragments 0 and 1.
        for (int i = 0; i < sizeArray.Length && totalRead < this.pFirmwareStream.Length; totalRead += sizeArray[i], i++)
        {
            fragHeaderByte[0] = 88;
            fragHeaderByte[1] = 1;
            fragHeaderByte[2] = (byte)i;
            // Bytes 2 and 3 always add to 167, so the four header bytes sum to 88 + 1 + i + (167 -
            // i) = 256, which is zero modulo 256. The end header keeps the same rule: 88 + 1 + 255
            // + 168 = 512.
            fragHeaderByte[3] = (byte)(167 - i);
            this.UploadByte(fragHeaderByte, 4);
            bool bReturnStatus = this.GetAckNack(3000);
            if (!bReturnStatus)
            {
                return false;
            }
        }
        fragHeaderByte[0] = 88;
        fragHeaderByte[1] = 1;
        fragHeaderByte[2] = 255;
        fragHeaderByte[3] = 168;
        this.UploadByte(fragHeaderByte, 4);
        return this.GetAckNack(3000);
    }

    // Sends the image in checksummed blocks followed by the end packet.
    public FlashResult WriteImage(out string errorMessage)
    {
        byte[] commandBytes = new byte[5];
        byte[] blockBytes = new byte[132];
        byte[] packetBytes = new byte[134];
        // The end packet's bytes sum to 768, which is zero modulo 256.
        byte[] endBytes = new byte[] { 80, 85, 170, 85, 170, 178 };
        byte checksum = 80;
        errorMessage = string.Empty;
        Logger2.Write(Logger2.LogLevel.Debug, StringTable.Get(-348978004));
        commandBytes[0] = 67;
        this.UploadByte(commandBytes, 1);
        bool gotAck = this.GetAckNack(3000);
        if (!gotAck)
        {
            errorMessage = StringTable.Get(-348977954);
            return FlashResult.ErrorNoStartAck;
        }
        // Rewinds because CompareHeaders left the position at the end of the stream.
        this.pFirmwareStream.Position = 0L;
        long fileLength = this.pFirmwareStream.Length;
        long bytesSent = 0L;
        // Only whole 132-byte blocks are sent; the two trailing checksum bytes are never
        // transmitted.
        while (fileLength - bytesSent >= 132L)
        {
            this.pFirmwareStream.Read(blockBytes, 0, 132);
            bytesSent += 132L;
            packetBytes[0] = 80;
            checksum = packetBytes[0];
            int index = 1;
            foreach (byte item in blockBytes)
            {
                packetBytes[index] = item;
                index++;
                checksum += item;
            }
            // The byte arithmetic wraps modulo 256, and XOR 255 plus 1 negates the sum, so all 134
            // packet bytes sum to zero. For example, if 80 plus the block sums to 100, the
            // checksum is 155 + 1 = 156, and 100 + 156 = 256.
            checksum ^= 255;
            checksum++;
            packetBytes[133] = checksum;
            this.UploadByte(packetBytes, 134);
            gotAck = this.GetAckNack(3000);
            if (!gotAck)
            {
                errorMessage = StringTable.Get(-348977954);
                return FlashResult.ErrorBlockNotAcknowledged;
            }
        }
        // Exactly the two checksum bytes must remain. Any length that passes CompareHeaders meets
        // this; any other length gives ErrorFileLengthError.
        if (fileLength - bytesSent != 2L)
        {
            errorMessage = StringTable.Get(-348977926);
            return FlashResult.ErrorFileLengthError;
        }
        Logger2.Write(Logger2.LogLevel.Debug, StringTable.Get(-348976371));
        this.UploadByte(endBytes, 6);
        gotAck = this.GetAckNack(3000);
        if (!gotAck)
        {
            errorMessage = StringTable.Get(-348976344);
            return FlashResult.ErrorCannotFinishUpload;
        }
        return FlashResult.ErrorNone;
    }

    private bool GetAckNack(int timeOutMs)
    {
        // Polls until byte value 6 arrives or the timeout passes. Any other byte is read and
        // discarded without ending the wait, and while nothing is waiting it sleeps 1 ms between
        // checks.
        DateTime startTime = DateTime.Now;
        int bytesRead = 0;
        bool gotAck = false;
        byte[] returnBytes = new byte[1];
        do
        {
            if (this.pSerialPort.HasBytesWaiting())
            {
                bytesRead = this.pSerialPort.Receive(returnBytes, 0, returnBytes.Length);
                if (bytesRead == 1 && returnBytes[0] == 6)
                {
                    gotAck = true;
                }
            }
            else
            {
                Thread.Sleep(1);
            }
        }
        while (!gotAck && DateTime.Now.Subtract(startTime).TotalMilliseconds < timeOutMs);
        return gotAck;
    }

    /// <summary>
    /// Sends the first length bytes of the array, starting at offset 0.
    /// </summary>
    private void UploadByte(byte[] firmwareBytes, int length)
    {
        this.pSerialPort.Send(firmwareBytes, 0, length);
    }

    private void UploadString(string text)
    {
        // The text is converted as ASCII, with no terminator added.
        byte[] sendBytes = ByteConverter.AsciiToBytes(text);
        this.UploadByte(sendBytes, sendBytes.Length);
    }
}
