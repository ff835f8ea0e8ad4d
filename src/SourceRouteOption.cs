using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// A source route parameter
/// </summary>
public sealed class SourceRouteOption : Binding
{
    /// <summary>
    /// Source address
    /// </summary>
    private uint sourceAddress;

    /// <summary>
    /// Number of items in the route
    /// </summary>
    private byte destinationAddressListLen;

    /// <summary>
    /// Backing container field for destinationAddressList
    /// </summary>
    private List<ushort> destinationAddressList = new List<ushort>();

    /// <summary>
    /// Caching field for destinationAddressList
    /// </summary>
    private ReadOnlyCollection<ushort> destinationAddressListReadOnly = null;

    /// <summary>
    /// Creates a new instance
    /// </summary>
    /// <param name="value">Bytes of this parameter</param>
    public SourceRouteOption(byte[] value)
        : base(ParameterType.SOURCE_ROUTE)
    {
        // The fixed header is five bytes: a four-byte big-endian address, then the hop count byte.
        if (value == null || value.Length < 5)
        {
            throw new ArgumentException("Source route parameter is too short", "value");
        }

        this.sourceAddress = ByteOrder.ReadUInt32BigEndian(value);
        this.destinationAddressListLen = value[4];

        // Each hop takes two bytes, so a count of 3 needs at least 11 bytes. Bytes past that are
        // ignored. The count is at most 255, so the sum cannot overflow.
        if (value.Length < 5 + (this.destinationAddressListLen * 2))
        {
            throw new ArgumentException("Source route parameter is shorter than its hop count requires", "value");
        }

        int i = 0;
        int j = 5;

        while (i < this.destinationAddressListLen)
        {
            //This is a little weird, but we need to reverse the order of the bytes
            //For little endian mode

            byte[] tmp = new byte[2];
            // This is the same swap as for identifiers, because hop bytes are big-endian on the
            // wire.
            tmp[0] = value[j + 1];
            tmp[1] = value[j];

            this.destinationAddressList.Add(BitConverter.ToUInt16(tmp, 0));
            i++;
            j += 2;
        }
    }

    public uint GetAddress()
    {
        return sourceAddress;
    }

    /// <summary>
    /// Returns the declared count, which always equals the number of hops read.
    /// </summary>
    public int GetHopCount()
    {
        return destinationAddressListLen;
    }

    public ReadOnlyCollection<ushort> GetHops()
    {
        if (this.destinationAddressListReadOnly == null)
        {
            //Create from backing container
            this.destinationAddressListReadOnly = new ReadOnlyCollection<ushort>(this.destinationAddressList);
        }

        return this.destinationAddressListReadOnly;
    }

    public override string ToString()
    {
        string outputString = "DA+SA: " + this.sourceAddress + ", Size: " + this.destinationAddressListLen + ", DAL: ";
        int i = 1;

        foreach (ushort s in this.destinationAddressList)
        {
            // The counter only suppresses the separator before the first hop.
            outputString += (i++ == 1 ? string.Empty : ", ") + s;
        }

        return outputString;
    }

    public override byte[] ConvertToByteStream()
    {
        // The buffer is sized from the stored count. The constructor read exactly that many hops,
        // so the loop fills the buffer, and the output matches the accepted input without any
        // trailing bytes.
        byte[] bytes = new byte[5 + (this.destinationAddressListLen * 2)];

        ByteOrder.WriteUInt32BigEndian(this.sourceAddress).CopyTo(bytes, 0);
        bytes[4] = this.destinationAddressListLen;

        int i = 5;
        foreach (ushort sSID in this.destinationAddressList)
        {
            ByteOrder.WriteUInt16BigEndian(sSID).CopyTo(bytes, i);
            i += 2;
        }

        return bytes;
    }
}
