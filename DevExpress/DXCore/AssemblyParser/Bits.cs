/*
 * Unpacks a 64-bit value into an array of 64 booleans, where index i holds bit i counted from the
 * least significant bit.
 */
using System;

namespace DevExpress.DXCore.AssemblyParser
{
    internal static class Bits
    {
        internal static Boolean[] ToArray(UInt64 value)
        {
            Boolean[] result = new Boolean[64];
            for (Byte i = 0; i < 64; i++)
            {
                UInt64 mask = 1UL << i;
                // Shifting back down leaves 0 or 1; for example, 5 sets indices 0 and 2.
                UInt64 bit = (value & mask) >> i;
                result[i] = bit == 1U;
            }
            return result;
        }
    }
}
