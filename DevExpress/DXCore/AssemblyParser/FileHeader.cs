using System;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Represents the generic file header.
    /// </summary>
    internal sealed class FileHeader : Header
    {
        private Machine m_Machine;
        private UInt16 m_NumberOfSections;
        private UInt32 m_TimeDateStamp;
        private UInt32 m_PointerToSymbolTable;
        private UInt32 m_NumberOfSymbols;
        private UInt16 m_SizeOfOptionalHeader;
        private UInt16 m_Characteristics;

        #region Constructors
        internal FileHeader(PEImage peImage)
            : base(peImage)
        {
            // Follows the COFF file header layout: 20 bytes in this order.
            this.m_Machine = (Machine)ReadUInt16();
            this.m_NumberOfSections = ReadUInt16();
            this.m_TimeDateStamp = ReadUInt32();
            this.m_PointerToSymbolTable = ReadUInt32();
            this.m_NumberOfSymbols = ReadUInt32();
            this.m_SizeOfOptionalHeader = ReadUInt16();
            this.m_Characteristics = ReadUInt16();
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Gets the <see cref="Machine"/> type of the file.
        /// </summary>
        internal Machine Machine
        {
            get { return this.m_Machine; }
        }

        /// <summary>
        /// Gets the number of sections in the file.
        /// </summary>
        internal int NumberOfSections
        {
            get { return this.m_NumberOfSections; }
        }
        #endregion
    }
}
