/*
 * Converts between byte arrays and Base32-style text at five bits per symbol, using one symbol
 * string fetched from StringTable for both directions. EncodeBase32 walks the input a few bits at
 * a time and appends a character each time a 5-bit symbol index is full. DecodeBase32 looks each
 * character up in the same string and packs the indexes into 8-bit bytes. No padding characters
 * are written or expected, so the bit counts alone mark where data ends.
 */
using System;
using System.Text;

internal sealed class Base32Codec
{
    internal static string EncodeBase32(byte[] data)
    {
        string result;
        if (data == null)
        {
            result = null;
        }
        else
        {
            if (data.Length == 0)
            {
                result = string.Empty;
            }
            else
            {
                // Capacity is only a hint: one byte gives 8 / 5 = 1, yet two symbols are written.
                StringBuilder stringBuilder = new StringBuilder(checked(unchecked(data.Length) * 8) / 5);
                int i = 0;
                int bitsFromByte = 0;
                int b = 0;
                int bitsInSymbol = 0;
                while (i < data.Length)
                {
                    // Each step moves only as many bits as remain in both the current byte and the
                    // current symbol, so no step crosses either boundary.
                    int take = checked(Math.Min(8 - bitsFromByte, 5 - bitsInSymbol));
                    b <<= take;
                    // Brings in the top bitsFromByte + take bits of the byte. Bits already taken
                    // line up with those already in b, and the mask below trims anything above 5 bits.
                    b |= checked((byte)(data[i] >> 8 - (bitsFromByte + take)));
                    bitsFromByte = checked(bitsFromByte + take);
                    if (bitsFromByte >= 8)
                    {
                        i = checked(i + 1);
                        bitsFromByte = 0;
                    }
                    bitsInSymbol = checked(bitsInSymbol + take);
                    if (bitsInSymbol >= 5)
                    {
                        b &= 31;
                        stringBuilder.Append(StringTable.Get(-348939248)[b]);
                        bitsInSymbol = 0;
                    }
                }
                // Leftover bits are left-aligned with zero fill. For example, byte 0xFF first
                // yields index 31; its last three bits 111, shifted left by 2, give 11100, which
                // is index 28.
                if (bitsInSymbol > 0)
                {
                    b <<= checked(5 - bitsInSymbol);
                    b &= 31;
                    stringBuilder.Append(StringTable.Get(-348939248)[b]);
                }
                result = stringBuilder.ToString();
            }
        }
        return result;
    }

    internal static byte[] DecodeBase32(string data)
    {
        byte[] result;
        if (data == null)
        {
            result = null;
        }
        else
        {
            if (data == string.Empty)
            {
                result = new byte[0];
            }
            else
            {
                string text = data.ToUpperInvariant();
                // The output length rounds down. Three characters carry 15 bits but give one byte,
                // so bits that cannot fill a byte are dropped. A single character gives zero bytes
                // and is rejected.
                byte[] bytes = new byte[checked(text.Length * 5) / 8];
                if (bytes.Length == 0)
                {
                    throw new ArgumentException(StringTable.Get(-348939207));
                }
                int i = 0;
                int bitsFromSymbol = 0;
                int byteIndex = 0;
                int bitsInByte = 0;
                // The loop stops once every output byte is full, so a character whose bits would
                // only go to dropped bits is never looked up.
                while (byteIndex < bytes.Length)
                {
                    int symbol = StringTable.Get(-348939248).IndexOf(text[i]);
                    if (symbol < 0)
                    {
                        throw new ArgumentException(string.Format(StringTable.Get(-348939088), data[i]));
                    }
                    int take = checked(Math.Min(5 - bitsFromSymbol, 8 - bitsInByte));
                    // Before this shift the byte holds at most bitsInByte bits, and bitsInByte +
                    // take never exceeds 8, so the checked cast cannot overflow.
                    bytes[byteIndex] = checked((byte)(bytes[byteIndex] << take));
                    bytes[byteIndex] |= checked((byte)((symbol >> 5 - (bitsFromSymbol + take)) & ((1 << take) - 1)));
                    bitsInByte = checked(bitsInByte + take);
                    if (bitsInByte >= 8)
                    {
                        byteIndex = checked(byteIndex + 1);
                        bitsInByte = 0;
                    }
                    bitsFromSymbol = checked(bitsFromSymbol + take);
                    if (bitsFromSymbol >= 5)
                    {
                        i = checked(i + 1);
                        bitsFromSymbol = 0;
                    }
                }
                result = bytes;
            }
        }
        return result;
    }
}
