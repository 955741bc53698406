using System;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// What the #~ stream header tells of one metadata table.
    /// </summary>
    internal class TableInfo
    {
        private UInt32 m_RowsCount;

        internal TableInfo(UInt32 rowsCount)
        {
            this.m_RowsCount = rowsCount;
        }

        /// <summary>
        /// Gets the number of rows in the table; 0 when the table is absent.
        /// </summary>
        internal UInt32 RowsCount
        {
            get { return this.m_RowsCount; }
        }
    }
}
