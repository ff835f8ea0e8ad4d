/*
 * Static helpers convert between .NET integer types and big-endian byte arrays, and reverse bytes
 * or bits. The read and write methods check BitConverter.IsLittleEndian and swap through
 * ReverseBytes2 or ReverseBytes4 only on little-endian hosts. As a result, the arrays they produce
 * and accept are big-endian on any machine.
 */
using System;

public static class ByteOrder
{
    public static ushort SwapUInt16(ushort data)
    {
        return BitConverter.ToUInt16(ByteOrder.ReverseBytes2(BitConverter.GetBytes(data)), 0);
    }

    /// <summary>
    /// Builds a new two-byte array from the first two elements. Further elements are ignored, and a
    /// shorter array throws IndexOutOfRangeException.
    /// </summary>
    public static byte[] ReverseBytes2(byte[] data)
    {
        return new byte[]
        {
            data[1],
            data[0]
        };
    }

    public static byte[] ReverseBytes4(byte[] data)
    {
        return new byte[]
        {
            data[3],
            data[2],
            data[1],
            data[0]
        };
    }

    /// <summary>
    /// Swaps the nibbles, then bit pairs, then adjacent bits, which reverses all eight bits: 0x01
    /// becomes 0x80, and 0xB0 becomes 0x0D.
    /// </summary>
    public static byte ReverseBits8(byte data)
    {
        int bits = data >> 4 | (data & 15) << 4;
        bits = ((bits & 204) >> 2 | (bits & 51) << 2);
        bits = ((bits & 170) >> 1 | (bits & 85) << 1);
        return checked((byte)bits);
    }

    /// <summary>
    /// Reverses all sixteen bits by swapping the two bytes and reversing each one, so 0x0001
    /// becomes 0x8000 on either byte order.
    /// </summary>
    public static ushort ReverseBitsUInt16(ushort data)
    {
        byte[] bytes = BitConverter.GetBytes(data);
        byte[] reversed = new byte[]
        {
            ByteOrder.ReverseBits8(bytes[1]),
            ByteOrder.ReverseBits8(bytes[0])
        };
        return BitConverter.ToUInt16(reversed, 0);
    }

    /// <summary>
    /// Reads the first two bytes as big-endian and ignores any after them. ReadUInt16BigEndianAlt
    /// below does exactly the same.
    /// </summary>
    public static ushort ReadUInt16BigEndian(byte[] data)
    {
        byte[] bytes = BitConverter.IsLittleEndian ? ByteOrder.ReverseBytes2(data) : data;
        return BitConverter.ToUInt16(bytes, 0);
    }

    public static ushort ReadUInt16BigEndianAlt(byte[] data)
    {
        byte[] bytes = BitConverter.IsLittleEndian ? ByteOrder.ReverseBytes2(data) : data;
        return BitConverter.ToUInt16(bytes, 0);
    }

    /// <summary>
    /// Treats the first byte as two's complement: 127 stays 127, and 200 becomes -(256 - 200) =
    /// -56.
    /// </summary>
    public static int ReadSByte(byte[] data)
    {
        int value = data[0];
        int result;
        if (value < 128)
        {
            result = value;
        }
        else
        {
            result = checked(0 - (256 - value));
        }
        return result;
    }

    public static short ReadInt16BigEndian(byte[] data)
    {
        byte[] bytes = BitConverter.IsLittleEndian ? ByteOrder.ReverseBytes2(data) : data;
        return BitConverter.ToInt16(bytes, 0);
    }

    public static int ReadInt32BigEndian(byte[] data)
    {
        byte[] bytes = BitConverter.IsLittleEndian ? ByteOrder.ReverseBytes4(data) : data;
        return BitConverter.ToInt32(bytes, 0);
    }

    public static uint ReadUInt32BigEndian(byte[] data)
    {
        byte[] bytes = BitConverter.IsLittleEndian ? ByteOrder.ReverseBytes4(data) : data;
        return BitConverter.ToUInt32(bytes, 0);
    }

    /// <summary>
    /// Accepts -128 to 127 and stores a negative value as 256 + value, so -1 is written as 255.
    /// </summary>
    public static byte[] WriteInt8(short data)
    {
        if (data > 127 || data < -128)
        {
            throw new ArgumentOutOfRangeException();
        }
        byte[] array = new byte[1];
        byte[] result;
        if (data >= 0 && data <= 127)
        {
            array[0] = checked((byte)data);
            result = array;
        }
        else
        {
            array[0] = checked((byte)(256 + data));
            result = array;
        }
        return result;
    }

    public static byte[] WriteUInt16BigEndian(ushort data)
    {
        byte[] bytes = BitConverter.GetBytes(data);
        byte[] result;
        if (!BitConverter.IsLittleEndian)
        {
            result = bytes;
        }
        else
        {
            result = ByteOrder.ReverseBytes2(bytes);
        }
        return result;
    }

    /// <summary>
    /// Reinterprets the bits as unsigned before writing, so -2 becomes 0xFFFE and is written as FF
    /// FE.
    /// </summary>
    public static byte[] WriteInt16BigEndian(short data)
    {
        return ByteOrder.WriteUInt16BigEndian(unchecked((ushort)data));
    }

    public static byte[] WriteInt32BigEndian(int data)
    {
        byte[] bytes = BitConverter.GetBytes(data);
        byte[] result;
        if (!BitConverter.IsLittleEndian)
        {
            result = bytes;
        }
        else
        {
            result = ByteOrder.ReverseBytes4(bytes);
        }
        return result;
    }

    public static byte[] WriteUInt32BigEndian(uint data)
    {
        byte[] bytes = BitConverter.GetBytes(data);
        byte[] result;
        if (!BitConverter.IsLittleEndian)
        {
            result = bytes;
        }
        else
        {
            result = ByteOrder.ReverseBytes4(bytes);
        }
        return result;
    }
}
