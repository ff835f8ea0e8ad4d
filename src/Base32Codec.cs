using System;
using System.Text;

internal sealed class Base32Codec
{
    /// <summary>
    /// Packs input bits most significant first into 5-bit symbols. Null gives null and empty gives
    /// empty. One byte gives two symbols, the second padded with three zero bits; no padding
    /// characters are appended.
    /// </summary>
    internal static string EncodeBase32(byte[] data)
    {
        bool flag = data == null;
        string result;
        if (flag)
        {
            result = null;
        }
        else
        {
            bool flag2 = data.Length == 0;
            if (flag2)
            {
                result = string.Empty;
            }
            else
            {
                StringBuilder stringBuilder = new StringBuilder(checked(unchecked(data.Length) * 8) / 5);
                int i = 0;
                int num = 0;
                int b = 0;
                int num2 = 0;
                while (i < data.Length)
                {
                    // Take as many bits as remain in the current byte or fit in the current
                    // symbol, whichever is fewer.
                    int num3 = checked(Math.Min(8 - num, 5 - num2));
                    b <<= num3;
                    // Brings in the top num+num3 bits of the byte. Bits already taken line up with
                    // those already in b, and the mask below trims anything above 5 bits.
                    b |= checked((byte)(data[i] >> 8 - (num + num3)));
                    num = checked(num + num3);
                    bool flag3 = num >= 8;
                    if (flag3)
                    {
                        i = checked(i + 1);
                        num = 0;
                    }
                    num2 = checked(num2 + num3);
                    bool flag4 = num2 >= 5;
                    if (flag4)
                    {
                        b &= 31;
                        stringBuilder.Append(StringTable.Get(-348939248)[b]);
                        num2 = 0;
                    }
                }
                bool flag5 = num2 > 0;
                if (flag5)
                {
                    // A final partial symbol is padded with zero bits on the right.
                    b <<= checked(5 - num2);
                    b &= 31;
                    stringBuilder.Append(StringTable.Get(-348939248)[b]);
                }
                result = stringBuilder.ToString();
            }
        }
        return result;
    }

    /// <summary>
    /// Accepts either letter case. Output length is floor(chars*5/8), so trailing bits that do not
    /// fill a byte are dropped; two symbols give one byte. Fewer than two symbols throw.
    /// </summary>
    internal static byte[] DecodeBase32(string data)
    {
        bool flag = data == null;
        byte[] result;
        if (flag)
        {
            result = null;
        }
        else
        {
            bool flag2 = data == string.Empty;
            if (flag2)
            {
                result = new byte[0];
            }
            else
            {
                string text = data.ToUpperInvariant();
                byte[] array = new byte[checked(text.Length * 5) / 8];
                bool flag3 = array.Length == 0;
                if (flag3)
                {
                    throw new ArgumentException(StringTable.Get(-348939207));
                }
                int i = 0;
                int num = 0;
                int num2 = 0;
                int num3 = 0;
                while (num2 < array.Length)
                {
                    // Any character not in the symbol table throws.
                    int num4 = StringTable.Get(-348939248).IndexOf(text[i]);
                    bool flag4 = num4 < 0;
                    if (flag4)
                    {
                        throw new ArgumentException(string.Format(StringTable.Get(-348939088), data[i]));
                    }
                    int num5 = checked(Math.Min(5 - num, 8 - num3));
                    array[num2] = checked((byte)(array[num2] << num5));
                    array[num2] |= checked((byte)((num4 >> 5 - (num + num5)) & ((1 << num5) - 1)));
                    num3 = checked(num3 + num5);
                    bool flag5 = num3 >= 8;
                    if (flag5)
                    {
                        num2 = checked(num2 + 1);
                        num3 = 0;
                    }
                    num = checked(num + num5);
                    bool flag6 = num >= 5;
                    if (flag6)
                    {
                        i = checked(i + 1);
                        num = 0;
                    }
                }
                result = array;
            }
        }
        return result;
    }
}
