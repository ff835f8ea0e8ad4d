using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class EncodingTests
{
  /// <summary>
  /// Address 0x00010002 = 65538, a 3, type byte 1, source ID 0x00030004 = 196612, then four zero
  /// bytes.
  /// </summary>
  static readonly byte[] NumericLong = { 0, 1, 0, 2, 3, 1, 0, 3, 0, 4, 0, 0, 0, 0 };

  static Record ParseRecord(int kind, byte[] data, int offset)
  {
    switch (kind)
    {
      case 0: return new ByteListRecord(data, offset);
      case 1: return new DecimalByteListRecord(data, offset);
      case 2: return new NamedRecord(data, offset);
      case 3: return new ShortPairRecord(data, offset);
      default: return new LongRecord(data, offset);
    }
  }

  [Theory]
  [InlineData(0, new byte[] { 1, 2, 3 })]
  [InlineData(1, new byte[] { 1, 2, 3 })]
  [InlineData(2, new byte[] { 0, 0, 0, 5, 1, 0x31, 0x2E, 0x32 })]
  [InlineData(3, new byte[] { 0x12, 0x34, 0x56, 0x78, 9 })]
  [InlineData(4, new byte[] { 0, 1, 0, 2, 3, 1, 0, 3, 0, 4, 0, 0, 0, 0 })]
  [InlineData(4, new byte[] { 0, 1, 0, 2, 3, 0, 0x41, 0x42, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48 })]
  public void RecordParsedAtOffsetWritesItsBytesBack(int kind, byte[] bytes)
  {
    // The leading 0xEE makes offset 1 the start, so a parser that ignores its offset fails.
    byte[] stream = new byte[] { 0xEE }.Concat(bytes).ToArray();
    Record record = ParseRecord(kind, stream, 1);
    Assert.Equal(bytes, record.ToByteArray());
    Assert.Equal(bytes.Length, record.GetLength());
  }

  [Fact]
  public void RecordsReadFourByteFieldsWhole()
  {
    // The four bytes 0,0,0,5 read big-endian give 5.
    Assert.StartsWith("Address Flag: 5 ", new NamedRecord(new byte[] { 0, 0, 0, 5, 1, 0x31 }, 0).ToString());

    string text = new LongRecord(NumericLong, 0).ToString();
    // Read whole, 0,1,0,2 is 65538; a two-byte read would give 1 or 2.
    Assert.Contains("DDP Source Address 65538 ", text);
    Assert.EndsWith("Source ID 196612", text);
    // The value constructor marks the numeric form (type 1).
    Assert.Equal(NumericLong, new LongRecord(65538, 3, 196612).ToByteArray());
  }

  [Fact]
  public void TextRecordCopyIsIndependentAndLabelIsTitle()
  {
    TextRecord a = new TextRecord();
    a.Label("x");
    // The copy must not share the label: relabelling a afterwards leaves b at "x", and Notes
    // starts empty, not null.
    TextRecord b = new TextRecord(a);
    a.Label("y");
    Assert.Equal("y", a.Title);
    Assert.Equal("x", b.Label());
    Assert.Equal(string.Empty, b.Notes);
  }

  [Theory]
  [InlineData(0, new byte[] { 7 })]
  [InlineData(1, new byte[] { 5, 0x12, 0x34 })]
  [InlineData(2, new byte[] { 1, 2, 3, 4 })]
  [InlineData(3, new byte[] { 0, 1, 0, 2, 2, 0, 5, 0, 6 })]
  public void PayloadWritesBackTheBytesItRead(int kind, byte[] bytes)
  {
    // Kind 3 is address 0x00010002, hop count 2, then hops 0x0005 and 0x0006.
    Binding payload = kind == 0 ? new SingleBytePayload(bytes[0])
      : kind == 1 ? new BytePortPayload(bytes)
      : kind == 2 ? new IdentifierListOption(bytes)
      : new SourceRouteOption(bytes);
    Assert.Equal(bytes, payload.ConvertToByteStream());
  }

  [Fact]
  public void IdentifierListReadsBigEndianPairs()
  {
    IdentifierListOption option = new IdentifierListOption(new byte[] { 1, 2, 3, 4 });
    // 1,2 gives 0x0102 = 258 and 3,4 gives 0x0304 = 772.
    Assert.Equal(new ushort[] { 258, 772 }, option.GetIdentifiers().Select(id => (ushort)id));
    // A trailing odd byte is skipped; an empty list encodes as one zero byte.
    Assert.Equal(new byte[] { 1, 2 }, new IdentifierListOption(new byte[] { 1, 2, 3 }).ConvertToByteStream());
    Assert.Equal(new byte[] { 0 }, new IdentifierListOption(new byte[0]).ConvertToByteStream());
  }

  [Theory]
  [InlineData(new byte[] { 0, 0, 0, 1 })]
  [InlineData(new byte[] { 0, 0, 0, 1, 2, 0, 5, 0 })]
  public void SourceRouteShorterThanItsHopsThrows(byte[] bytes)
  {
    // The first case has no hop count byte; the second promises 2 hops but holds one and a half.
    Assert.Throws<ArgumentException>(() => new SourceRouteOption(bytes));
  }

  [Fact]
  public void SourceRouteReadsAddressAndHopsAndDropsExtraBytes()
  {
    // Count 2 takes hops 0x0005 = 5 and 0x0106 = 262; the trailing 9 is not written back.
    SourceRouteOption route = new SourceRouteOption(new byte[] { 0, 1, 0, 2, 2, 0, 5, 1, 6, 9 });
    Assert.Equal(65538u, route.GetAddress());
    Assert.Equal(new ushort[] { 5, 262 }, route.GetHops());
    Assert.Equal(new byte[] { 0, 1, 0, 2, 2, 0, 5, 1, 6 }, route.ConvertToByteStream());
  }

  [Fact]
  public void PrefixedPacketWritesTypeThenBodyWithoutHeader()
  {
    // The first two bytes form header 0x1234, and the rest is the body.
    PayloadBuffer buffer = new PayloadBuffer(new byte[] { 0x12, 0x34, 1, 2, 3 });
    Assert.Equal(0x1234, buffer.GetHeader());
    Assert.Equal(new byte[] { 1, 2, 3 }, buffer.GetBytes());
    // Type 7 takes the header's place: one type byte, then the body.
    Assert.Equal(new byte[] { 7, 1, 2, 3 }, new PrefixedPacket(7, buffer).EncodeValue());
    Assert.Equal(StringTable.Get(-348921179), new ConnectPacket().ToString());
  }

  // Load takes the scrambled form: values from the end XOR 0x65 in even slots, from the start XOR 0x36 in odd ones.
  [Theory]
  [InlineData(new byte[] { 0x42 }, new byte[] { 0x27 })]
  [InlineData(new byte[] { 1, 2, 3 }, new byte[] { 0x66, 0x37, 0x67 })]
  [InlineData(new byte[] { 1, 2, 3, 4 }, new byte[] { 0x61, 0x37, 0x66, 0x34 })]
  public void ScrambledBytesReadBack(byte[] values, byte[] scrambled)
  {
    // For 1,2,3: slot 0 = 3^0x65 = 0x66, slot 1 = 1^0x36 = 0x37, slot 2 = 2^0x65 = 0x67.
    IPayloadHandler handler = new XorScrambler();
    // Scramble returns how many bytes it took.
    Assert.Equal(values.Length, handler.Scramble(values));
    IPayloadHandler loaded = new XorScrambler();
    loaded.Load(scrambled);
    for (int i = 0; i < values.Length; i++)
    {
      Assert.Equal(values[i], handler.GetByte(i));
      Assert.Equal(values[i], loaded.GetByte(i));
    }
  }

  [Fact]
  public void ValueMessageSerializesAndParsesBack()
  {
    Message message = new ValueMessage((ComponentId)(ushort)0x0102, new byte[] { 9, 8 });
    List<byte> written = new List<byte>();
    message.Serialize(written);
    // Length 4 counts the two component bytes plus the two payload bytes.
    Assert.Equal(new byte[] { (byte)Message.AccessLevel.VALUE, 4, 1, 2, 9, 8 }, written);

    ValueMessage parsed = new ValueMessage(written);
    Assert.Equal(0x0102, (ushort)parsed.GetComponentId());
    Assert.Equal(new byte[] { 9, 8 }, parsed.GetPayload());
    string text = parsed.ToString();
    foreach (int id in new[] { -348927666, -348921242, -348941866 })
      Assert.Contains(StringTable.Get(id), text);
    Assert.Contains("09-08", text);
  }

  [Fact]
  public void ErrorMessageSerializesAndParsesBack()
  {
    Message message = new ErrorMessage(Message.AccessLevel.VALUE, (Parameters.Listener)0x0102);
    List<byte> written = new List<byte>();
    message.Serialize(written);
    // ERROR tag, then the status level, then target 0x0102 as two big-endian bytes.
    Assert.Equal(new byte[] { (byte)Message.AccessLevel.ERROR, (byte)Message.AccessLevel.VALUE, 1, 2 }, written);

    ErrorMessage parsed = new ErrorMessage(written);
    Assert.Equal(Message.AccessLevel.VALUE, parsed.GetStatus());
    Assert.Equal((Parameters.Listener)0x0102, parsed.GetTarget());
    string text = parsed.ToString();
    foreach (int id in new[] { -348921130, -348921215, -348921201 })
      Assert.Contains(StringTable.Get(id), text);
  }

  // 253 payload bytes give 261 encoder bytes, so both length bytes and both checksum bytes are non-zero.
  [Theory]
  [InlineData(2)]
  [InlineData(253)]
  public void FrameWrapsEncoderBytesWithLengthAndChecksum(int payloadLength)
  {
    byte[] payload = Enumerable.Repeat((byte)0xFF, payloadLength).ToArray();
    Encoder encoder = new Encoder(new Identity((ChannelId)(ushort)1, (ChannelId)(ushort)2),
      new ValueMessage((ComponentId)(ushort)0x0102, payload));
    // Source 0,1, target 0,2, VALUE, length, component 1,2, then the payload; for 253 the body is
    // 261 = 0x0105 bytes summing to 64777 = 0xFD09.
    byte[] body = new byte[] { 0, 1, 0, 2, 1, (byte)(payloadLength + 2), 1, 2 }.Concat(payload).ToArray();
    // The checksum is the byte sum cut to 16 bits.
    int sum = body.Sum(b => b) & 0xFFFF;
    Assert.Equal(sum, Checksum.GetChecksumU16Bit(body));

    // Write replaces what the list holds: 0xAA and 0xBB do not appear in the result.
    List<byte> frame = new List<byte> { 0xAA, 0xBB };
    new SerializableMessage(encoder).Write(frame);
    // Type byte 2, 16-bit big-endian body length, body, then the sum high byte first.
    byte[] expected = new byte[] { 2, (byte)(body.Length >> 8), (byte)body.Length }
      .Concat(body).Concat(new byte[] { (byte)(sum >> 8), (byte)sum }).ToArray();
    Assert.Equal(expected, frame);
  }
}
