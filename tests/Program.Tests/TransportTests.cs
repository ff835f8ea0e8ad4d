using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

public class TransportTests
{
  static readonly string Key = StringTable.Get(-348974193);

  static void Until(Func<bool> done)
  {
    var sw = Stopwatch.StartNew();
    while (!done() && sw.ElapsedMilliseconds < 2000) Thread.Sleep(5);
  }

  static DefaultRequest Request(int timeout, params Header[] headers)
  {
    var r = new DefaultRequest { Timeout = timeout };
    foreach (var h in headers) r.GetHeaderInfo().AddKVP(h);
    return r;
  }

  [Fact]
  public void ExchangeCollectsBytesPumpedDuringTheWait()
  {
    // No timeout entry gives 2500 ms, and an entry under Key replaces it.
    Assert.Equal(2500, new PollingTransport(new Dictionary<string, string>()).Timeout());
    var t = new PollingTransport(new Dictionary<string, string> { { Key, "900" } });
    Assert.Equal(900, t.Timeout());
    int pumps = 0;
    Message2 got = null;
    List<byte> seen = null;
    t.BytesReceived += () => Interlocked.Increment(ref pumps);
    t.MessageReceived += (r, m) => got = m;
    t.Input.Add(9);
    // Byte 9 arrives before the exchange and must not appear in the reply.
    t.Pump();
    var req = Request(1500, new Header("5", new List<byte> { 1, 2 }) { QuietGapMs = 60 });
    req.SetCallback((s, d) =>
    {
      seen = d;
      // The reply comes from another thread 30 ms after sending, so Exchange must keep pumping
      // while it waits.
      Task.Run(() => { Thread.Sleep(30); t.Input.Add(5); t.Pump(); });
    });
    var res = (PollResponse)t.Exchange(3, req);
    Assert.Equal(new byte[] { 1, 2 }, seen);
    Assert.Equal(new byte[] { 5 }, res.Data);
    // ended by the 60 ms quiet gap after the last byte, not by the timeout
    Assert.InRange(res.GetHeaderInfo().GetHeader(0).ElapsedMs, 80, 1000);
    Assert.Equal(1500, req.Timeout);
    Assert.True(req.Handled && res.Handled);
    Assert.Same(res, got);
    // One pump before the exchange and one during it.
    Assert.Equal(2, pumps);
  }

  [Theory]
  [InlineData(2000, 100, 0, 100)]   // header timeout replaces the request's
  [InlineData(100, 600000, 0, 100)] // a header timeout of 600000 or more is ignored
  [InlineData(150, 0, 10, 150)]     // quiet gap counts only once data arrived
  [InlineData(0, 0, 0, 120)]        // timeout 0 takes the transport's timeout
  public void ExchangeWaitsForTheRightTimeout(int timeout, int headerTimeout, int quietGap, int min)
  {
    var t = new PollingTransport(new Dictionary<string, string> { { Key, "120" } });
    List<byte> seen = null;
    t.DefaultCallback = (s, d) => seen = d;
    var req = Request(timeout, new Header("5", new List<byte> { 7 }) { TimeoutMs = headerTimeout, QuietGapMs = quietGap });
    // No byte ever arrives, so each exchange lasts its effective timeout, which is min.
    var res = t.Exchange(0, req);
    Assert.InRange(res.GetHeaderInfo().GetHeader(0).ElapsedMs, min, 1000);
    // A zero timeout is replaced in the request itself by the transport's 120.
    Assert.Equal(timeout > 0 ? timeout : 120, req.Timeout);
    Assert.Equal(new byte[] { 7 }, seen);
  }

  [Fact]
  public void ExchangeSkipsNonRequestsAndNeedsASingleHeaderForTheHandler()
  {
    var t = new PollingTransport(null);
    int calls = 0;
    t.DefaultCallback = (s, d) => calls++;
    t.MessageReceived += (r, m) => calls += 10;
    var note = new NotificationMessage();
    // A non-request is marked handled and returns null without calling either callback.
    Assert.Null(t.Exchange(0, note));
    Assert.True(note.Handled);
    Assert.Equal(0, calls);
    // With two headers the handler is skipped, but the empty response still raises MessageReceived
    // once.
    var res = t.Exchange(0, Request(30, new Header("5", new List<byte> { 1 }), new Header("6", new List<byte> { 2 })));
    Assert.Empty(res.Data);
    Assert.Equal(10, calls);
  }

  [Theory]
  [InlineData(true, Message2.MessageType.REQUEST, -348926025)]
  [InlineData(false, Message2.MessageType.EXTSYNCH, -348925974)]
  [InlineData(true, Message2.MessageType.InitTest, 0)]
  public void EnvelopeCopiesTheFrameAndSetsTheType(bool withFrame, Message2.MessageType type, int id)
  {
    var m = new DefaultRequest { Command = type };
    if (withFrame)
    {
      var f = new Frame();
      f.SetTypeName("w"); f.SetChannel("y"); f.agz("z");
      m.SetTest(f);
    }
    // REQUEST and EXTSYNCH get fixed type names and other commands keep the frame's; without a
    // frame the channel falls back to a fixed value.
    var e = PollingTransport.BuildResponseEnvelope(m);
    Assert.Equal(id != 0 ? StringTable.Get(id) : "w", e.GetTypeName());
    Assert.Equal(withFrame ? "y" : StringTable.Get(-348973829), e.GetChannel());
    Assert.Equal(withFrame ? "z" : null, e.agz());
  }

  [Fact]
  public void ProcessMessagesMakesOneMessagePerHeader()
  {
    var f = new Frame();
    f.SetOperation(Frame.Operation.GET); f.SetSource("1"); f.SetTarget("2"); f.Options.SetTimeout(700);
    var hs = new AltSessionFlags();
    foreach (var a in new[] {
      new Attribute2 { Bank = "5", Headers = "0A", adf = 4 },
      new Attribute2 { Bank = "6", Headers = "0B", Label = " " + StringTable.LabelStart.ToUpper() + " " },
      new Attribute2 { Bank = "7", Headers = "" } })
    {
      var h = new Header(a.Bank, new List<byte> { 10 });
      a.BuildSTFLFileHeader(ref h);
      hs.AddKVP(h);
    }
    var list = new List<Message2> { new DefaultRequest() };
    // Returns the same list, with one message per header after the existing entry.
    var got = PollingTransport.ProcessMessages(f, ref hs, ref list);
    Assert.Same(list, got);
    Assert.Equal(4, got.Count);
    for (int i = 1; i < 4; i++)
    {
      Assert.Same(hs.GetHeader(i - 1), got[i].Headers);
      Assert.Equal(1, got[i].GetHeaderInfo().GetHeadersCount());
      Assert.Equal(700, got[i].Timeout);
      // The start label and the empty Headers turn headers off on the second and third messages.
      Assert.Equal(i > 1, got[i].DisableHeaders);
    }
    Assert.Equal(4, got[1].rs);
  }

  [Fact]
  public async Task BufferedTransportQueuesTheFileOnEachWriteAndReportsEvents()
  {
    string path = Path.GetTempFileName();
    // Hex text 01 02 0A; each Send while connected queues a fresh read of the file.
    File.WriteAllText(path, "01 02 0A");
    var t = new BufferedTransport(new Dictionary<string, string> { { "port", "7" }, { "output_file", path } });
    var ev = new List<ConnectionEvent>();
    Func<ConnectionEvent, bool> has = e => { lock (ev) return ev.Contains(e); };
    // RX_BYTES repeats on every pass while bytes wait: keep one of each run
    t.ConnectionChanged += (c, e) => { lock (ev) if (ev.Count == 0 || ev[^1] != e) ev.Add(e); };
    t.Connect();
    Until(() => has(ConnectionEvent.CONNECTED));
    t.Send(new byte[2], 0, 2);
    t.Send(new byte[2], 0, 2);
    File.WriteAllText(path, "0B");
    // The third send reads the rewritten file and queues only 0B.
    t.Send(new byte[2], 0, 2);
    Until(() => has(ConnectionEvent.RX_BYTES));
    var buf = new byte[3];
    // Fills from offset 1, so buf[0] stays 0.
    Assert.Equal(2, t.Receive(buf, 1, 2));
    Assert.Equal(new byte[] { 0, 1, 2 }, buf);
    Assert.True(t.HasBytesWaiting());
    var rest = new List<byte>();
    t.Receive(rest);
    // 01 02 0A twice plus 0B, less the two taken, leaves 0A 01 02 0A 0B.
    Assert.Equal(new byte[] { 10, 1, 2, 10, 11 }, rest);
    Assert.False(t.HasBytesWaiting());
    var closing = Task.Run(t.Disconnect);
    // Disconnect must return within 2 s.
    Assert.Same(closing, await Task.WhenAny(closing, Task.Delay(2000)));
    Assert.False(t.IsActive());
    lock (ev)
      Assert.Equal(new[] { ConnectionEvent.CONNECTED, ConnectionEvent.RX_BYTES, ConnectionEvent.DISCONNECTED }, ev);
    File.Delete(path);
  }

  [Fact]
  public void BufferedTransportQueuesNothingWithoutFileOrWhileClosed()
  {
    // Port name plus its value, and port0 when it is missing.
    Assert.Equal("port7", BufferedTransport.FormatChannel(new Dictionary<string, string> { { "port", "7" } }));
    Assert.Equal("port0", BufferedTransport.FormatChannel(new Dictionary<string, string>()));
    string path = Path.GetTempFileName();
    File.WriteAllText(path, "01");
    var noFile = new BufferedTransport(new Dictionary<string, string> { { "port", "7" } });
    var closed = new BufferedTransport(new Dictionary<string, string> { { "output_file", path } });
    // A Send before Connect queues nothing.
    closed.Send(new byte[1], 0, 1);
    noFile.Connect();
    closed.Connect();
    // Without output_file, a Send queues nothing.
    noFile.Send(new byte[1], 0, 1);
    Assert.False(noFile.HasBytesWaiting());
    Assert.False(closed.HasBytesWaiting());
    noFile.Disconnect();
    closed.Disconnect();
    File.Delete(path);
  }
}
