using System;
using System.IO;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Represents a PE/COFF image: DOS header, PE signature, file header, optional header and section table.
    /// </summary>
    internal class PEImage
    {
        private ByteReader m_Reader;
        private OptionalHeader m_OptionalHeader;
        private SectionHeader[] m_Sections;

        /// <summary>
        /// Opens the image stored in the file <paramref name="fileName"/>.
        /// </summary>
        /// <exception cref="System.ArgumentException">The file is not a PE image, or is too short for its headers.</exception>
        internal PEImage(String fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
                this.m_Reader = ByteReader.FromStream(stream);
            try
            {
                ReadHeaders();
            }
            catch (InvalidOperationException e)
            {
                throw new ArgumentException("Image is too short for its headers.", e);
            }
        }

        private void ReadHeaders()
        {
            // "MZ", and the offset of the PE signature at 0x3C.
            if (this.m_Reader.ReadUInt16() != 0x5A4D)
                throw new ArgumentException("Image does not start with a DOS header.");
            this.m_Reader.Position = 0x3C;
            this.m_Reader.Position = this.m_Reader.ReadInt32();
            if (this.m_Reader.AtEndOfStream || this.m_Reader.ReadUInt32() != 0x00004550) // "PE\0\0"
                throw new ArgumentException("Image does not contain a PE signature.");

            FileHeader fileHeader = new FileHeader(this);
            this.m_OptionalHeader = new OptionalHeader(this);
            this.m_Sections = new SectionHeader[fileHeader.NumberOfSections];
            for (int i = 0; i < this.m_Sections.Length; i++)
                this.m_Sections[i] = new SectionHeader(this);
        }

        /// <summary>
        /// Gets the file offset of the relative virtual address <paramref name="rva"/>.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">No section holds <paramref name="rva"/>.</exception>
        internal int ResolveRVA(int rva)
        {
            foreach (SectionHeader section in this.m_Sections)
            {
                Int64 offset = section.ResolveRVA((UInt32)rva);
                if (offset >= 0)
                    return (int)offset;
            }
            throw new ArgumentOutOfRangeException("rva");
        }

        internal OptionalHeader OptionalHeader
        {
            get { return this.m_OptionalHeader; }
        }

        /// <summary>
        /// Gets the reader over the whole image that every header reads from.
        /// </summary>
        internal ByteReader Reader
        {
            get { return this.m_Reader; }
        }
    }
}
