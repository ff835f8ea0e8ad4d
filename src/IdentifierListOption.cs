using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// An identifier list parameter
/// </summary>
public sealed class IdentifierListOption : Binding
{
    /// <summary>
    /// An identifier list backing container field
    /// </summary>
    private List<ComponentId> listOfSsids = new List<ComponentId>();

    /// <summary>
    /// An identifier list cache field
    /// </summary>
    private ReadOnlyCollection<ComponentId> listOfSsidsReadOnly = null;

    /// <summary>
    /// Creates a new instance using an array of bytes
    /// </summary>
    /// <param name="value">The bytes to use, must be a multiple of 2</param>
    public IdentifierListOption(byte[] value)
        : base(ParameterType.IDENTIFIER_LIST)
    {
        // Reads each two-byte pair as a big-endian identifier. A trailing odd byte is skipped, and
        // input under two bytes gives an empty list.
        for (int i = 0; value.Length >= 2 && i + 1 < value.Length; i += 2)
        {
            //This is a little weird, but we need to reverse the order of the bytes
            //For little endian mode

            byte[] tmp = new byte[2];
            // Swapping the pair lets BitConverter on a little-endian host read it as big-endian:
            // bytes 0x01 0x02 become 0x0102, which is 258.
            tmp[0] = value[i + 1];
            tmp[1] = value[i];

            this.listOfSsids.Add(new ComponentId(BitConverter.ToUInt16(tmp, 0)));
        }
    }

    public ReadOnlyCollection<ComponentId> GetIdentifiers()
    {
        // The wrapper is built once and is a live view over the backing list, not a copy.
        if (this.listOfSsidsReadOnly == null)
        {
            //Create from backing container
            this.listOfSsidsReadOnly = new ReadOnlyCollection<ComponentId>(this.listOfSsids);
        }

        return this.listOfSsidsReadOnly;
    }

    public override string ToString()
    {
        string outputString = string.Empty;
        foreach (ComponentId ssid in this.listOfSsids)
        {
            if (string.IsNullOrEmpty(outputString) == false)
            {
                outputString += ", ";
            }

            outputString += ssid.ToString();
        }

        return outputString;
    }

    public override byte[] ConvertToByteStream()
    {
        //2 bytes per identifier
        int len = this.listOfSsids.Count > 0 ? this.listOfSsids.Count * 2 : 1;

        // An empty list encodes as one zero byte, not zero bytes. Otherwise each identifier takes
        // two bytes, so three take six.
        byte[] bytes = new byte[len];

        int i = 0;
        foreach (ComponentId ssid in this.listOfSsids)
        {
            ByteOrder.WriteUInt16BigEndian((ushort)ssid).CopyTo(bytes, i);
            i += 2;
        }

        return bytes;
    }
}
