using System;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Represents the optional header (PE32 or PE32+) with its data directories.
    /// </summary>
    internal sealed class OptionalHeader : Header
    {
        private const UInt16 PE32Magic = 0x10B;
        private const UInt16 PE32PlusMagic = 0x20B;

        private UInt16 m_Magic;
        private DataDirectory[] m_DataDirectories;

        internal OptionalHeader(PEImage peImage)
            : base(peImage)
        {
            this.m_Magic = ReadUInt16();
            // The standard and Windows fields before NumberOfRvaAndSizes take 90 bytes after the
            // magic in PE32 and 106 in PE32+ (no BaseOfData, 8-byte ImageBase and stack/heap sizes).
            if (this.m_Magic == PE32Magic)
                ReadBytes(90);
            else if (this.m_Magic == PE32PlusMagic)
                ReadBytes(106);
            else
                throw new ArgumentException("Unknown optional header magic.", "peImage");

            UInt32 count = ReadUInt32();
            this.m_DataDirectories = new DataDirectory[count];
            for (int i = 0; i < count; i++)
                this.m_DataDirectories[i] = new DataDirectory(peImage);
        }

        /// <summary>
        /// Gets the data directories; index 14 is the CLI header.
        /// </summary>
        internal DataDirectory[] DataDirectories
        {
            get { return this.m_DataDirectories; }
        }
    }
}
