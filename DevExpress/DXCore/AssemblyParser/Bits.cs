using System;

namespace DevExpress.DXCore.AssemblyParser
{
    internal static class Bits
    {
        internal static Boolean[] ToArray(UInt64 value)
        {
            // Index i holds bit i, counting from the least significant bit; for example 5 gives
            // true at indexes 0 and 2.
            Boolean[] result = new Boolean[64];
            for (Byte i = 0; i < 64; i++)
            {
                UInt64 a = 1UL << i;
                UInt64 b = (value & a) >> i;
                result[i] = b == 1U;
            }
            return result;
        }
    }
}
