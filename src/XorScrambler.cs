using System;

public sealed class XorScrambler : IPayloadHandler
{
    public XorScrambler()
    {
    }

    /// <summary>
    /// Expects bytes that are already scrambled.
    /// </summary>
    public override void Load(byte[] data)
    {
        this.scrambled = new byte[data.Length];
        Array.Copy(data, this.scrambled, data.Length);
    }

    /// <summary>
    /// Inverse of Scramble for any length. An index in the lower half reads slot 2i+1; any other
    /// index reads slot 2(n-1-i).
    /// </summary>
    public override byte GetByte(int index)
    {
        bool flag = index >= this.scrambled.Length / 2;
        byte result;
        if (flag)
        {
            result = checked((byte)(this.scrambled[2 * (checked(this.scrambled.Length - 1) - index)] ^ 101));
        }
        else
        {
            result = checked((byte)(this.scrambled[2 * index + 1] ^ 54));
        }
        return result;
    }

    /// <summary>
    /// Interleaves two sequences. Even slots take values from the end backwards XOR 101, and odd
    /// slots take values from the start XOR 54. [a,b,c,d] becomes [d^101, a^54, c^101, b^54]. More
    /// than 65535 bytes throws on the return cast.
    /// </summary>
    public override ushort Scramble(byte[] values)
    {
        this.scrambled = new byte[values.Length];
        int i = 0;
        int num = checked(values.Length - 1);
        for (int j = 0; j < values.Length; j = checked(j + 2))
        {
            this.scrambled[j] = checked((byte)(values[num] ^ 101));
            bool flag = j < checked(values.Length - 1);
            if (flag)
            {
                checked
                {
                    this.scrambled[j + 1] = (byte)(values[i] ^ 54);
                }
            }
            num = checked(num - 1);
            i = checked(i + 1);
        }
        return checked((ushort)this.scrambled.Length);
    }

    public override int Length()
    {
        return this.scrambled.Length;
    }
}
