using System;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// The #~ stream header: heap index sizes and the row count of every table.
    /// </summary>
    internal class TableRowsInfo
    {
        private Byte m_HeapSizes;
        private TableInfo[] m_Tables = new TableInfo[64];

        /// <summary>
        /// Reads the header at the reader's position and leaves the reader at the first row of the first table.
        /// </summary>
        internal TableRowsInfo(ByteReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            // Reserved (4), MajorVersion (1), MinorVersion (1), HeapSizes (1), Reserved (1).
            reader.Skip(6);
            this.m_HeapSizes = reader.ReadByte();
            reader.Skip(1);
            // Valid has one bit per present table; Sorted is not needed. One row count follows per present table.
            Boolean[] valid = Bits.ToArray(reader.ReadUInt64());
            reader.Skip(8);
            for (int i = 0; i < this.m_Tables.Length; i++)
                this.m_Tables[i] = new TableInfo(valid[i] ? reader.ReadUInt32() : 0);
        }

        /// <summary>
        /// Gets the HeapSizes byte that selects 2- or 4-byte heap indexes.
        /// </summary>
        internal Byte HeapSizes
        {
            get { return this.m_HeapSizes; }
        }

        internal TableInfo this[TableType type]
        {
            get { return this.m_Tables[(int)type]; }
        }
    }
}
