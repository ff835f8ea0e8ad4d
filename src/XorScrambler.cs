/*
 * Stores bytes in an interleaved, XOR-masked layout and reads them back one at a time. Scramble or
 * Load fills the buffer, and GetByte undoes the layout for one index.
 */
using System;

public sealed class XorScrambler : IPayloadHandler
{
    public XorScrambler()
    {
    }

    public override void Load(byte[] data)
    {
        this.scrambled = new byte[data.Length];
        Array.Copy(data, this.scrambled, data.Length);
    }

    public override byte GetByte(int index)
    {
        byte result;
        if (index >= this.scrambled.Length / 2)
        {
            // The second half lives in even slots counted from the end. For four bytes, index 2
            // reads slot 2 and index 3 reads slot 0.
            result = checked((byte)(this.scrambled[2 * (checked(this.scrambled.Length - 1) - index)] ^ 101));
        }
        else
        {
            result = checked((byte)(this.scrambled[2 * index + 1] ^ 54));
        }
        return result;
    }

    public override ushort Scramble(byte[] values)
    {
        this.scrambled = new byte[values.Length];
        int fromStart = 0;
        int fromEnd = checked(values.Length - 1);
        // Even slots take bytes from the end masked with 101, and odd slots take bytes from the
        // start masked with 54, so [a,b,c,d] becomes [d^101, a^54, c^101, b^54].
        for (int j = 0; j < values.Length; j = checked(j + 2))
        {
            this.scrambled[j] = checked((byte)(values[fromEnd] ^ 101));
            if (j < checked(values.Length - 1))
            {
                checked
                {
                    this.scrambled[j + 1] = (byte)(values[fromStart] ^ 54);
                }
            }
            fromEnd = checked(fromEnd - 1);
            fromStart = checked(fromStart + 1);
        }
        // A length above 65535 makes the checked cast throw OverflowException.
        return checked((ushort)this.scrambled.Length);
    }

    public override int Length()
    {
        return this.scrambled.Length;
    }
}
