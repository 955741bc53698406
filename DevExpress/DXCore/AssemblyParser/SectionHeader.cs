using System;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Represents one 40-byte entry of the section table.
    /// </summary>
    internal sealed class SectionHeader : Header
    {
        private UInt32 m_VirtualSize;
        private UInt32 m_VirtualAddress;
        private UInt32 m_SizeOfRawData;
        private UInt32 m_PointerToRawData;

        internal SectionHeader(PEImage peImage)
            : base(peImage)
        {
            ReadBytes(8); // Name
            this.m_VirtualSize = ReadUInt32();
            this.m_VirtualAddress = ReadUInt32();
            this.m_SizeOfRawData = ReadUInt32();
            this.m_PointerToRawData = ReadUInt32();
            // Relocation and line number pointers and counts, Characteristics.
            ReadBytes(16);
        }

        /// <summary>
        /// Gets the file offset of <paramref name="rva"/>, or -1 when the section does not hold it.
        /// </summary>
        internal Int64 ResolveRVA(UInt32 rva)
        {
            UInt32 size = Math.Max(this.m_VirtualSize, this.m_SizeOfRawData);
            if (rva < this.m_VirtualAddress || rva >= this.m_VirtualAddress + size)
                return -1;
            return rva - this.m_VirtualAddress + this.m_PointerToRawData;
        }
    }
}
