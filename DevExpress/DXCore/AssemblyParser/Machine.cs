using System;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// The target machine named in the COFF file header.
    /// </summary>
    internal enum Machine : ushort
    {
        Unknown = 0x0000,
        I386 = 0x014C,
        IA64 = 0x0200,
        AMD64 = 0x8664,
        ARM64 = 0xAA64
    }
}
