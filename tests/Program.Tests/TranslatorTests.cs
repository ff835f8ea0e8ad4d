using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xunit;

public class TranslatorTests
{
  static string S(int id) => StringTable.Get(id);

  static Frame F(Frame.Operation op, params Attribute2[] labels)
  {
    var f = new Frame();
    f.SetOperation(op);
    f.SetSource("1");
    f.SetTarget("2");
    f.SetTestName("t1");
    f.GetLabels().AddRange(labels);
    return f;
  }

  /// <summary>
  /// adf 7 comes out as rs on the built message.
  /// </summary>
  static Attribute2 L(int length = 0) => new Attribute2 { Bank = "258", Headers = "0A0B", HeaderLength = length, adf = 7 };

  static string X(Message2 m)
  {
    var b = new List<byte>();
    ((Request)m).GetEncoder().ToByteArray(b);
    // Hex of source (2 bytes), target (2), access level (1), length (1), component (2), then data;
    // the first 16 digits cover those 8 bytes.
    return Convert.ToHexString(b.ToArray());
  }

  // S + data after the component for a SetRequest, C for a ConnectionBuilder, ! when rn is set
  static string Tag(Message2 m) => (m is SetRequest ? "S" + X(m).Substring(16) : "C") + (m.rn ? "!" : "");

  static Header H(string bank, int fmt = 0, int index = -1)
  {
    var h = new Header(bank, new List<byte> { 10, 11 });
    new Attribute2 { Headers = "0A0B" }.BuildSTFLFileHeader(ref h);
    if (fmt != 0) h.SetFormat(S(fmt));
    h.SetIndex(index);
    return h;
  }

  static List<Message2> Run(Frame f, params Header[] hs)
  {
    var g = new AltSessionFlags();
    foreach (var h in hs) g.AddKVP(h);
    var m = new List<Message2>();
    // Messages are appended to m, one set per header in g.
    MessageTranslator.ProcessRequests(f, ref g, ref m);
    return m;
  }

  [Theory]
  [InlineData(StringTable.Int261287, Frame.Operation.OPEN, "InitTest,TestOpenShort,REQUEST,CloseTest")]
  [InlineData(StringTable.Int261288, Frame.Operation.CLOSE, "InitTest,TestClosedShort,Connect,CloseTest")]
  [InlineData("0", Frame.Operation.VALUE, "InitTest,CloseTest")]
  public void BuildNodesPlansProtocolStepsBetweenInitAndClose(string test, Frame.Operation flash, string expected)
  {
    var f = F(Frame.Operation.SET, L());
    f.SetFlashType(flash);
    // Only these two test names add protocol steps; any other name plans only InitTest and
    // CloseTest.
    var steps = NodeBuilder.BuildNodes(test, f);
    Assert.Equal(expected, string.Join(",", steps.Select(s => s.Command)));
    foreach (var s in steps)
    {
      // Commands from InitTest up belong to the test itself: they disable headers and carry its
      // name, while protocol messages have neither.
      bool own = s.Command >= Message2.MessageType.InitTest;
      Assert.Equal(own, s.DisableHeaders);
      Assert.Equal(own ? "t1" : null, s.GetName());
    }
  }

  [Fact]
  public void SetPlanWritesLabelBytesPaddedToHeaderLength()
  {
    var f = F(Frame.Operation.SET, L(), L(4));
    var steps = NodeBuilder.BuildNodes(StringTable.Int261287, f);
    // Source 1, target 2, VALUE, length 4, component 0x0102 = 258, data 0A 0B.
    Assert.Equal("00010002010401020A0B", X(steps[1]));
    // HeaderLength 4 left-pads the data with zeros to 00 00 0A 0B, so the length is 6.
    Assert.Equal("000100020106010200000A0B", X(steps[2]));
    Assert.Equal(Message2.MessageType.InitTest, NodeBuilder.BuildFirst(StringTable.Int261287, f).Command);
  }

  [Fact]
  public void SelectTagAndDescribeMessage()
  {
    var req = new SetRequest((ChannelId)"3", (ChannelId)"4", new ComponentId(5), null);
    var d = NodeBuilder.SelectTag(StringTable.Int261287, req);
    // The channel is null for the first test name and fixed for the second; an unknown name gives
    // no descriptor.
    Assert.Equal(new[] { S(-348926025), "3", "4", null }, new[] { d.GetTypeName(), d.GetSource(), d.GetTarget(), d.GetChannel() });
    var resp = new ResponseMessage(req, new Encoder(new Identity((ChannelId)"7", (ChannelId)"8"), new ValueMessage(new ComponentId(1), new byte[0])));
    var r = MessageTranslator.DescribeMessage(resp);
    // A response is described by its own encoder ends, 7 and 8, not the request's 3 and 4.
    Assert.Equal(new[] { S(-348926047), "7", "8" }, new[] { r.GetTypeName(), r.GetSource(), r.GetTarget() });
    Assert.Equal(S(-348973829), NodeBuilder.SelectTag(StringTable.Int261288, req).GetChannel());
    Assert.Null(NodeBuilder.SelectTag("0", req));
  }

  static Message2 Node(Frame f, string label, string text, out Header h)
  {
    h = new Header("258", new List<byte> { 1 });
    new Attribute2 { Label = label, Headers = text }.BuildSTFLFileHeader(ref h);
    return NodeBuilder.CreateHeaderNode(ref f, ref h);
  }

  [Fact]
  public void CreateHeaderNodeOnlyForStartLabelOrBlankHeader()
  {
    var f = new Frame();
    // The start label matches after trimming and ignoring case, and the node's Data is the
    // header's value.
    var n = Assert.IsType<DefaultRequest>(Node(f, " " + StringTable.LabelStart.ToUpper() + " ", "0A0B", out var h));
    Assert.Equal(h.Value, n.Data);
    Assert.True(n.DisableHeaders);
    Assert.Same(f, n.GetTest());
    // A blank label with no Headers text still gets a node; a missing or different label does not.
    Assert.NotNull(Node(f, " ", null, out h));
    Assert.Null(Node(f, null, "0A0B", out h));
    Assert.Null(Node(f, "other", null, out h));
  }

  [Fact]
  public void AttachHeaderKeepsOnlyTheFirstInHeaderInfo()
  {
    Message2 m = new DefaultRequest();
    Header a = new Header("1"), b = new Header("2");
    NodeBuilder.AttachHeader(ref a, ref m);
    NodeBuilder.AttachHeader(ref b, ref m);
    // Only the first attached header enters the header info, while Headers always points at the
    // latest.
    Assert.Equal(1, m.GetHeaderInfo().GetHeadersCount());
    Assert.Same(a, m.GetHeaderInfo().GetHeader(0));
    Assert.Same(b, m.Headers);
  }

  [Theory]
  [InlineData(Frame.Operation.PING)]
  [InlineData(Frame.Operation.WINK)]
  public void PingAndWinkAskFixedComponentOnce(Frame.Operation op)
  {
    var f = F(op);
    f.Options.SetTimeout(300);
    var m = Assert.Single(Run(f, H("258")));
    // Length 2 covers only component 0x0001: no data bytes.
    Assert.Equal("0001000201020001", X(m));
    Assert.Equal(300, m.Timeout);
  }

  [Fact]
  public void RestartAndIdentityUseParameters()
  {
    // RESTART does not read the frame's source and target
    Assert.Equal("000000000103000201", X(Assert.Single(Run(F(Frame.Operation.RESTART), H("258")))));
    // IDENTITY sends one data-free request each to components 0x000A, 0x000B and 0x000C.
    Assert.Equal(new[] { "000100020102000A", "000100020102000B", "000100020102000C" }, Run(F(Frame.Operation.IDENTITY), H("258")).Select(X));
  }

  // frame operation, header kind id (0: none), format id (0: none), header index, requests made
  [Theory]
  [InlineData(Frame.Operation.GET, 0, 0, -1, "C")]
  [InlineData(Frame.Operation.GET, 0, -348919268, -1, "S01")]
  [InlineData(Frame.Operation.GET, 0, -348919286, -1, "S01")]
  [InlineData(Frame.Operation.GET, 0, -348919238, -1, "S01")]
  [InlineData(Frame.Operation.GET, 0, -348919249, -1, "S01")]
  [InlineData(Frame.Operation.GET, 0, -348931521, 0, "S0B")]
  [InlineData(Frame.Operation.GET, 0, -348931521, -1, "C")]
  [InlineData(Frame.Operation.SET, 0, 0, -1, "S0A0B")]
  [InlineData(Frame.Operation.SET, 0, -348919747, 5, "S020A0B")]
  [InlineData(Frame.Operation.SET, 0, -348919795, 5, "S030A0B")]
  [InlineData(Frame.Operation.SET, 0, 0, 65534, "S030A0B")]
  [InlineData(Frame.Operation.SET, 0, 0, 65535, "S0A0B")]
  [InlineData(Frame.Operation.SET, 0, 0, 0, "S06!,S030A0B")]
  [InlineData(Frame.Operation.SET, 0, -348919341, 0, "S030A0B")]
  [InlineData(Frame.Operation.SET, 0, -348919542, -1, "S06!,C")]
  [InlineData(Frame.Operation.GET, -348918894, 0, -1, "S0A0B")]
  [InlineData(Frame.Operation.SET, -348937409, 0, -1, "")]
  public void HeaderFormatAndKindChooseTheRequest(Frame.Operation op, int kind, int fmt, int index, string expected)
  {
    // With no format, index 65535 acts like -1 and 65534 like 5, while index 0 adds a first
    // request with data 06 and rn set.
    var h = H("258", fmt, index);
    if (kind != 0) h.Kind = new HeaderKind(S(kind).ToUpper());
    Assert.Equal(expected, string.Join(",", Run(F(op), h).Select(Tag)));
  }

  [Fact]
  public void EachHeaderKeepsItsOwnCopyAndOverrides()
  {
    var f = F(Frame.Operation.GET);
    f.Options.SetTimeout(500);
    var a = H("258", -348919280);
    a.Source = "5";
    a.Target = "6";
    a.of = 7;
    var m = Run(f, a, H("259", -348919286));
    // a's Source 5 and Target 6 override the frame's 1 and 2; banks 258 and 259 become components
    // 0x0102 and 0x0103.
    Assert.Equal(new[] { "000500060103010201", "000100020103010301" }, m.Select(X));
    // a's of 7 comes out as rs, and the frame timeout 500 goes to both.
    Assert.Equal(new[] { (7, 500), (0, 500) }, m.Select(x => (x.rs, x.Timeout)));
    Header c0 = m[0].GetHeaderInfo().GetHeader(0), c1 = m[1].GetHeaderInfo().GetHeader(0);
    // Each message gets a copy, and the format change lands on the copy, not on a.
    Assert.NotSame(a, c0);
    Assert.Equal(("258", "259"), (c0.GetName(), c1.GetName()));
    // the block prefix turns the header into a block read of index 0
    Assert.Equal((S(-348919268), 0), (c0.GetFormat(), c0.GetIndex()));
    // ListIndex follows the header's place in the input: 0, then 1.
    Assert.Equal((2, 0, 2, 1), (c0.oo, c0.ListIndex, c1.oo, c1.ListIndex));
  }

  [Fact]
  public void ValueAnswersFrameRequestOrRecordsTheFailure()
  {
    var f = F(Frame.Operation.VALUE);
    f.SetAnsweredRequest(new ConnectionBuilder((ChannelId)"3", (ChannelId)"4", new ComponentId(9)));
    var r = Assert.IsType<ResponseMessage>(Assert.Single(Run(f, H("258"))));
    // The response swaps the answered request's ends and goes from 4 back to 3.
    Assert.Equal(("4", "3"), (r.GetSource().ToString(), r.GetTarget().ToString()));
    f.SetAnsweredRequest(null);
    f.SetSequence(9);
    var h = H("258");
    // With nothing to answer, the failure becomes a DefaultRequest carrying the frame's sequence,
    // and its error text is also set on the header.
    var d = Assert.IsType<DefaultRequest>(Assert.Single(Run(f, h)));
    Assert.True(d.sa && d.sc);
    Assert.NotNull(d.ErrorText);
    Assert.Equal(d.ErrorText, h.ErrorText);
    Assert.Same(f, d.GetTest());
    Assert.Equal(9, d.GetSequence());
  }

  [Theory]
  [InlineData(Frame.Operation.GET, "0001000201020102")]
  [InlineData(Frame.Operation.SET, "00010002010401020A0B")]
  [InlineData(Frame.Operation.PING, null)]
  public void ParseMessageReadsTheFirstLabel(Frame.Operation op, string expected)
  {
    // Only the first label is read; the bank 9 label never appears, and PING builds nothing.
    var f = F(op, L(), new Attribute2 { Bank = "9" });
    f.Options.SetTimeout(300);
    var m = MessageTranslator.ParseMessage(f);
    Assert.Equal(expected, m == null ? null : X(m));
    if (m != null) Assert.Equal((7, 300), (m.rs, m.Timeout));
  }

  static NameValueCollection Query() => new NameValueCollection
  {
    { S(-348917985), "1" }, { S(-348918008), "2" }, { S(-348917997), "258" }, { S(-348933037), "0A0B" }
  };

  [Theory]
  [InlineData(-348919589, "0001000201020102")]
  [InlineData(-348919610, "00010002010401020A0B")]
  [InlineData(-348919563, "00000000010400000A0B")]
  [InlineData(-348919580, "0001000201020000")]
  public void ParseQueryMessageBuildsTheCommand(int command, string expected)
  {
    var q = Query();
    q[S(-348919637)] = S(command).ToUpper();
    // One command writes zeros for source, target and component whatever the query holds.
    Assert.Equal(expected, X(MessageTranslator.ParseQueryMessage(q)));
  }

  [Fact]
  public void ParseQueryMessageRejectsMissingOrUnknownCommand()
  {
    var q = Query();
    // Without a command entry, parsing throws NullReferenceException.
    Assert.Throws<NullReferenceException>(() => MessageTranslator.ParseQueryMessage(q));
    q[S(-348919637)] = S(1);
    // An unknown command throws a plain Exception with a fixed message.
    Assert.Equal(S(-348917965), Assert.Throws<Exception>(() => MessageTranslator.ParseQueryMessage(q)).Message);
  }
}
