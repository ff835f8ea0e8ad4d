/*
 * A message carrying a 16-bit value type and a raw payload. Serialize writes it as an access-level
 * byte, a length byte, the big-endian type, then the payload, and the List<byte> constructor
 * parses that layout back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public sealed class ValueMessage : Message
{
    public ValueMessage(ComponentId propertyValueType, byte[] data) : base(Message.AccessLevel.VALUE)
    {
        this.valueType = propertyValueType;
        this.payload.AddRange(data);
    }

    /// <summary>
    /// The first byte is skipped because the base always sets VALUE. The length byte counts the two
    /// type bytes, so the payload is length - 2 bytes starting at index 4.
    /// </summary>
    public ValueMessage(List<byte> data) : base(Message.AccessLevel.VALUE)
    {
        int length = data[1];
        this.valueType = (ComponentId)ByteOrder.ReadUInt16BigEndian(data.GetRange(2, 2).ToArray());
        this.payload.AddRange(data.GetRange(4, length - 2));
    }

    public ComponentId GetValueType()
    {
        return this.valueType;
    }

    public ReadOnlyCollection<byte> GetPayload()
    {
        // The wrapper is created once and views the live payload list rather than a copy.
        if (this.readOnlyPayload == null)
        {
            this.readOnlyPayload = new ReadOnlyCollection<byte>(this.payload);
        }
        return this.readOnlyPayload;
    }

    public override string ToString()
    {
        string str = base.DescribeHeader() + StringTable.Get(-348927666) + this.valueType.GetName() + StringTable.Get(-348921242);
        return str + StringTable.Get(-348941866) + BitConverter.ToString(this.payload.ToArray());
    }

    public override void Serialize(List<byte> data)
    {
        data.Add(checked((byte)this.accessLevel));
        // The length byte holds payload size + 2, so only payloads of up to 253 bytes can be read
        // back by the List<byte> constructor.
        data.Add((byte)(this.payload.Count + 2));
        data.AddRange(ByteOrder.WriteUInt16BigEndian((ushort)this.valueType));
        data.AddRange(this.payload);
    }

    public override List<byte> GetPayloadBytes()
    {
        List<byte> list = new List<byte>();
        foreach (byte item in this.payload)
        {
            list.Add(item);
        }
        return list;
    }

    public override void AppendPayload(List<byte> data)
    {
        foreach (byte item in this.payload)
        {
            data.Add(item);
        }
    }

    public override ComponentId GetComponentId()
    {
        return this.valueType;
    }

    private ComponentId valueType;

    private List<byte> payload = new List<byte>();

    private ReadOnlyCollection<byte> readOnlyPayload;
}
