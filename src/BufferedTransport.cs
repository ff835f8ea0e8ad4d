/*
 * Serves bytes read from a configured file as if they were received data. Each Write reads the
 * whole file as UTF-8 text, converts it with ByteConverter.AsciiHexToBytes and appends the result
 * to ReceiveBuffer, which Read and ReadByte drain from the front under BufferMutex. Open sets
 * Active and starts a worker thread that raises CONNECTED, then polls, raising RX_BYTES while
 * listeners exist and bytes are queued, and raises DISCONNECTED once Active is cleared. Close
 * clears Active and waits on WorkerDone, so Open must come first; Write and Read do nothing while
 * the transport is inactive.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using System.Collections.Generic;
using System.IO;
using System.Text;

public sealed class BufferedTransport : ConnectionBase
{
    /// <summary>
    /// Only used to build the port name in Open's error message.
    /// </summary>
    private int portNumber = 0; // port number

    // Attributes
    protected bool Active = false;
    protected Thread WorkerThread;
    /// <summary>
    /// Recomputed on every worker pass; it decides whether the loop sleeps before polling again.
    /// </summary>
    protected bool HasPendingBytes = false;

    //
    protected int BytesSent = 0; // total bytes sent
    protected int TimeoutMs = 3000;

    // Thread signal.
    protected AutoResetEvent WorkerDone = new AutoResetEvent(false);

    /// <summary>
    /// Makes concurrent ReadByte calls take bytes one at a time, in buffer order.
    /// </summary>
    protected object SyncRoot = new object();

    /// <summary>
    /// Guards ReceiveBuffer across EnqueueBytes, Read and ReadByte; a Mutex belongs to the thread
    /// that acquired it, so each method releases it on the thread that took it.
    /// </summary>
    protected Mutex BufferMutex = new Mutex(false);
    protected List<byte> ReceiveBuffer = new List<byte>();

    protected string InputFilePath = string.Empty;

    /// <summary>
    /// Constructor
    /// </summary>
    public BufferedTransport(Dictionary<string,string> config): base()
    {
        
        this.portNumber = Config.Get(config, "port", 0);
        // The "output_file" entry names the file that Write reads from; it defaults to empty,
        // which turns Write's file loading off.
        this.InputFilePath = Config.Get(config, "output_file", string.Empty);
    }

    public override string GetName()
    {
        return "file";
    }

    public override string GetLogName()
    {
        return "file";
    }

    public override bool IsNetworkLink()
    {
        return false;
    }

    protected override void Open()
    {
        if (!this.Active)
        {

            string portName = "port" + this.portNumber.ToString();

            try
            {
                this.Active = true;
            }
            catch(System.Exception ex)
            {
                this.Active = false;
                this.WorkerThread = null;
                Logger2.Error("(SerialLink) FAILED to create TCPlistener at port: " + portName);
                throw new System.Exception("(SerialLink) FAILED to create TCPlistener at port: " + portName);
            }

            if (this.IsActive())
            {

                // Resetting before the thread starts means Close waits for this run's signal
                // rather than a leftover Set from an earlier run.
                this.WorkerDone.Reset();
                this.WorkerThread = new Thread(new ThreadStart(this.Run));
                this.WorkerThread.Start();
            }
        }
    }
    protected override void SetTimeout(int timeoutMs)
    {
        this.TimeoutMs = timeoutMs;
    }
     
    protected override void OpenWithPort(int port)
    {
        // Always throws, so Open is the only way to start this transport.
        throw new InvalidOperationException(StringTable.Get(-348934225));
    }

    private void Run()
    {
        this.WorkerDone.Reset();

        Logger2.Trace(StringTable.Get(-348934204) + this.GetLogName() + StringTable.Get(-348934174));

        this.OnConnectionChanged(ConnectionEvent.CONNECTED);

        do
        {
            if (this.HasListeners())
            {
                this.HasPendingBytes = false;

                // Count is read without BufferMutex here, so it only hints that bytes are waiting.
                if (this.ReceiveBuffer.Count > 0)
                {
                    this.HasPendingBytes = true;
                }
                
                if (this.HasPendingBytes)
                {
                    this.OnConnectionChanged(ConnectionEvent.RX_BYTES);
                }
            }
            else
            {
                this.HasPendingBytes = false;
            }

            if (!this.HasPendingBytes)
            {
                // Sleeps only when nothing is pending; while listeners exist and bytes remain, the
                // loop repeats at once and raises RX_BYTES again until readers empty the buffer.
                Thread.Sleep(1); 
            }
        }
        while (this.Active);


        Logger2.Trace(StringTable.Get(-348934204) + this.GetLogName() + StringTable.Get(-348934634));

        this.OnConnectionChanged(ConnectionEvent.DISCONNECTED);

        Logger2.Trace(StringTable.Get(-348934204) + this.GetLogName() + StringTable.Get(-348934641));

        // Releases the WaitOne in Close.
        this.WorkerDone.Set();
        this.WorkerThread = null;
    }

    public override bool IsActive()
    {
        return this.Active;
    }

    /// <summary>
    /// The buffer, offset and count arguments are not written anywhere; each active call with a
    /// file path re-reads the whole file and queues its bytes again, so two Writes queue the file's
    /// contents twice.
    /// </summary>
    protected override void Write(byte[] buffer, int offset, int count)
    {
        if (this.IsActive())
        {

            // Checked addition throws OverflowException instead of wrapping once the count would
            // pass int.MaxValue. It counts the requested count, not the bytes loaded from the file.
            this.BytesSent = checked(this.BytesSent + count);

            if (this.InputFilePath.Length > 0)
            {
                string text = System.IO.File.ReadAllText(this.InputFilePath, System.Text.Encoding.UTF8);
                byte[] bytes = ByteConverter.AsciiHexToBytes(text);
                EnqueueBytes(bytes);
            }
        }
    }

    public int EnqueueBytes(byte[] buf)
    {
        // If the mutex is not acquired within 3 s, this returns 0 and leaves the buffer unchanged;
        // Write ignores the return value.
        if (!this.BufferMutex.WaitOne(3000, false))
        {
            return 0;
        }

        this.ReceiveBuffer.AddRange(buf);
        this.BufferMutex.ReleaseMutex();

        return buf.Length;
    }

    protected override int Read(byte[] buffer, int offset, int count)
    {
        int taken = 0;

        if (this.IsActive())
        {
            // Wait for sempaphore.
            if (!this.BufferMutex.WaitOne(2000, false))
            {
                return 0;
            }

            // Takes a snapshot of the count under the mutex and then releases it, because ReadByte
            // acquires the mutex again for each byte.
            int queued = this.ReceiveBuffer.Count;
            this.BufferMutex.ReleaseMutex();

            // An empty buffer returns 0 without reading any byte.
            if (queued == 0)
            {
                return 0;
            }

            int value = 0;

            do
            {
                value = this.ReadByte();

                // ReadByte returns -1 when the buffer is empty or the mutex times out, and that
                // ends the loop. Example: offset=4, count=3 fills buffer[4..6] at most.
                if (value >= 0 && value < 256)
                {
                    buffer[checked(offset + taken++)] = (byte)value;
                }
            }

            while (taken < count && this.ReceiveBuffer.Count > 0 && value >= 0);
        }

        return taken;
    }

    protected int ReadByte()
    {
        int value = -1;

        lock (this.SyncRoot)
        {

            if (this.IsActive())
            {
                // Wait for sempaphore.
                if (!this.BufferMutex.WaitOne(100, false))
                {
                    return -1;
                }

                if (this.ReceiveBuffer.Count == 0)
                {
                    this.BufferMutex.ReleaseMutex();
                    return -1;
                }
                else
                {
                    value = this.ReceiveBuffer[0];
                    // Removing index 0 keeps the order first in, first out; each removal shifts
                    // the remaining bytes down.
                    this.ReceiveBuffer.RemoveAt(0);
                    this.BufferMutex.ReleaseMutex();
                }
            }
        }

        return value;
    }

    protected override void Close()
    {
        if (this.IsActive())
        {
            Logger2.Trace(StringTable.Get(-348934620) + this.GetLogName() + StringTable.Get(-348934585));

            // Check if the thread is running.
            // Could be doing synchronus.
            bool threadRunning = (this.WorkerThread != null);

            // Close the worker thread.
            this.Active = false;

            // Close the link.
            if (threadRunning)
            {
                // Blocks with no timeout until the worker leaves its loop and signals.
                this.WorkerDone.WaitOne();
            }

            Logger2.Trace(StringTable.Get(-348934620) + this.GetLogName() + StringTable.Get(-348934545));
        }
    }

    protected override void Configure(string comLine, Dictionary<string,string> settings)
    {
    }

    public override bool IsSerialLink()
    {
        return false;
    }

    /// <summary>
    /// Returns the channel name for the configuration.
    /// </summary>
    /// <param name="config">Configuration dictionary.</param>
    public static string FormatChannel(Dictionary<string, string> config)
    {
        // Builds the same name that Open uses, for example "port5" for a port of 5, or "port0"
        // when no port is configured.
        return "port" + Config.Get(config, "port", 0).ToString();
    }
}
