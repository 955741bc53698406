using System;
using DevExpress.DXCore.AssemblyParser;

namespace DevExpress.DXCore.MetaData.Internal
{
    /// <summary>
    /// The method visibility of one metadata scope, read from the MethodDef table of its #~ stream.
    /// </summary>
    internal class MetaDataScope
    {
        /// <summary>
        /// MemberAccessMask of the MethodDef flags; Family (4), FamORAssem (5) and Public (6) are
        /// seen outside the assembly.
        /// </summary>
        private const UInt16 MemberAccessMask = 0x0007;
        private const UInt16 Family = 0x0004;

        private UInt16[] m_MethodFlags;

        /// <summary>
        /// Reads the MethodDef flags of <paramref name="metaData"/>.
        /// </summary>
        internal MetaDataScope(AssemblyParser.MetaData metaData)
        {
            if (metaData == null)
                throw new ArgumentNullException("metaData");

            ByteReader reader = metaData.GetByteReaderForStream("#~");
            TableRowsInfo rows = new TableRowsInfo(reader);
            byte heapSizes = rows.HeapSizes;
            // Tables are stored in table number order; the rows before MethodDef are read only to
            // pass over them (a #~ stream has no FieldPtr or MethodPtr rows).
            for (uint i = 0; i < rows[TableType.Module].RowsCount; i++)
            {
                reader.ReadUInt16();
                reader.ReadIndexForStringHeap(heapSizes);
                for (int j = 0; j < 3; j++)
                    reader.ReadIndexForGuidHeap(heapSizes);
            }
            for (uint i = 0; i < rows[TableType.TypeRef].RowsCount; i++)
            {
                reader.ReadResolutionScope(rows);
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadIndexForStringHeap(heapSizes);
            }
            for (uint i = 0; i < rows[TableType.TypeDef].RowsCount; i++)
            {
                reader.ReadUInt32();
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadTypeDefOrRef(rows);
                reader.ReadTableIndex(TableType.Field, rows);
                reader.ReadTableIndex(TableType.MethodDef, rows);
            }
            for (uint i = 0; i < rows[TableType.Field].RowsCount; i++)
            {
                reader.ReadUInt16();
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadIndexForBlobHeap(heapSizes);
            }
            this.m_MethodFlags = new UInt16[rows[TableType.MethodDef].RowsCount];
            for (int i = 0; i < this.m_MethodFlags.Length; i++)
            {
                reader.ReadUInt32(); // RVA
                reader.ReadUInt16(); // ImplFlags
                this.m_MethodFlags[i] = reader.ReadUInt16();
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadIndexForBlobHeap(heapSizes);
                reader.ReadTableIndex(TableType.Param, rows);
            }
        }

        /// <summary>
        /// Tells whether the method with row id <paramref name="methodRid"/> cannot be seen outside
        /// its assembly; row id 0 (no method) is not invisible.
        /// </summary>
        internal Boolean IsInvisibleMember(UInt32 methodRid)
        {
            if (methodRid == 0)
                return false;
            return (this.m_MethodFlags[methodRid - 1] & MemberAccessMask) < Family;
        }
    }
}
