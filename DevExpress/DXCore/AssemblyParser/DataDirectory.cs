using System;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Represents the Data Directory.
    /// </summary>
    internal sealed class DataDirectory : Header
    {
        private Int32 m_VirtualAddress;
        private Int32 m_Size;

        /// <summary>
        /// Reads an 8-byte RVA and size pair at the current reader position.
        /// </summary>
        internal DataDirectory(PEImage peImage)
            : base(peImage)
        {
            this.m_VirtualAddress = this.ReadInt32();
            this.m_Size = this.ReadInt32();
        }

        /// <summary>
        /// Gets the RVA of the table.
        /// </summary>
        internal Int32 VirtualAddress
        {
            get { return this.m_VirtualAddress; }
        }

        /// <summary>
        /// Gets the size, in bytes, of the table.
        /// </summary>
        internal Int32 Size
        {
            get { return this.m_Size; }
        }
    }
}
