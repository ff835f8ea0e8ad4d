/// <summary>
/// Packet with a fixed one-byte payload of 0x1 under a looked-up component id.
/// </summary>
public sealed class ConnectPacket : Packet
{
	public ConnectPacket() : base((ComponentId)StringTable.Get(-348921162), new byte[] {0x1})
	{
	}
	
	public override string ToString()
	{
		return StringTable.Get(-348921179);
	}
}
