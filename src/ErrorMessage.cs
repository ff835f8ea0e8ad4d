/*
 * Models an ERROR-level message carrying a status and a 16-bit target, built either from values or
 * by parsing bytes. Serialize writes the same four-byte layout that the list constructor reads:
 * access level, then status, then the target in big-endian order.
 */
using System.Collections.Generic;
using System.Linq;

public sealed class ErrorMessage : Message
{
	Message.AccessLevel status;
	Parameters.Listener target;

	public ErrorMessage(
		Message.AccessLevel status_, Parameters.Listener target_) : base(Message.AccessLevel.ERROR)
	{
		status = status_;
		target = target_;
	}

	public ErrorMessage(List<byte> data) : base(Message.AccessLevel.ERROR)
	{
		status = (Message.AccessLevel)data[1];
		// Byte 0 is skipped, and bytes 2 and 3 form the target, so 0x01, 0x02 yields 258.
		target = (Parameters.Listener)ByteOrder.ReadUInt16BigEndian(data.GetRange(2, 2).ToArray());
	}

	public Message.AccessLevel GetStatus()
	{
		return status;
	}

	public Parameters.Listener GetTarget()
	{
		return target;
	}

	public override void Serialize(List<byte> out_)
	{
		// Checked casts throw OverflowException if a value exceeds the byte or ushort range.
		out_.Add(checked((byte)accessLevel));
		out_.Add(checked((byte)status));
		out_.AddRange(ByteOrder.WriteUInt16BigEndian(checked((ushort)target)));
	}
	public override List<byte> GetPayloadBytes()
	{
		return null;
	}
	
	public override void ReadFrom(List<byte> data)
	{
	}
	
	public string DescribeTarget()
	{
		return target.ToString();
	}

	public override string ToString()
	{
		return DescribeHeader() + StringTable.Get(-348921130) + target + StringTable.Get(-348921215) + status + StringTable.Get(-348921201);
	}

	public override ComponentId GetComponentId()
	{
		return null;
	}

}
