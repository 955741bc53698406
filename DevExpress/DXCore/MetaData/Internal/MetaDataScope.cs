/*
 * Builds one metadata scope as parallel arrays, one per column, by walking the rows of the #~
 * stream in table number order. The constructor asks MetaData for readers over #~, #Strings and
 * #Blob, and lets TableRowsInfo read the header and row counts. It then reads every row of each
 * table named by TableType, from Module through GenericParam, keeping the columns the model needs
 * and passing over the rest. Names become strings at once through GetString, while signatures stay
 * #Blob indexes that GetBlob opens later. Method flags are kept private and answered by
 * GetMethodFlags and IsInvisibleMember, which both take 1-based row ids.
 */
using System;
using DevExpress.DXCore.AssemblyParser;

namespace DevExpress.DXCore.MetaData.Internal
{
    /// <summary>
    /// One metadata scope: the rows of its #~ tables that tell its types and their members (the
    /// method visibility among them), with names read from #Strings and signatures from #Blob.
    /// </summary>
    internal class MetaDataScope
    {
        /// <summary>
        /// MemberAccessMask of the MethodDef flags; Family (4), FamORAssem (5) and Public (6) are
        /// seen outside the assembly.
        /// </summary>
        private const UInt16 MemberAccessMask = 0x0007;
        /// <summary>
        /// Access values below this are CompilerControlled (0), Private (1), FamANDAssem (2) and
        /// Assembly (3), which IsInvisibleMember counts as invisible.
        /// </summary>
        private const UInt16 Family = 0x0004;

        /// <summary>
        /// MethodDef Flags column, indexed by row id minus 1; it is read only through
        /// GetMethodFlags and IsInvisibleMember.
        /// </summary>
        private UInt16[] m_MethodFlags;
        /// <summary>
        /// Shared reader over #Strings; GetString moves its position on each call, so no caller may
        /// rely on where it was left.
        /// </summary>
        private ByteReader m_Strings;
        private ByteReader m_Blobs;

        // Rows of the tables the assembly model reads, by table; row id n is index n - 1.
        internal UInt32[] TypeRefScope;
        /// <summary>
        /// Names are resolved through GetString as rows are read, so an index of 0 is stored as an
        /// empty string.
        /// </summary>
        internal String[] TypeRefName, TypeRefNamespace;
        /// <summary>
        /// TypeFieldList and TypeMethodList hold the first Field and MethodDef row id of each type;
        /// by ECMA-335 a type owns the run up to the next type's first row id.
        /// </summary>
        internal UInt32[] TypeFlags, TypeExtends, TypeFieldList, TypeMethodList;
        internal String[] TypeName, TypeNamespace;
        internal UInt16[] FieldFlags;
        internal String[] FieldName;
        /// <summary>
        /// These are #Blob indexes; GetBlob turns one into a reader over the signature bytes.
        /// </summary>
        internal UInt32[] FieldSignature;
        internal String[] MethodName;
        internal UInt32[] MethodSignature, MethodParamList;
        /// <summary>
        /// ParamSequence is the parameter's position, where 0 stands for the return value.
        /// </summary>
        internal UInt16[] ParamFlags, ParamSequence;
        internal String[] ParamName;
        /// <summary>
        /// Row i says that the TypeDef with row id InterfaceClass[i] implements InterfaceType[i].
        /// </summary>
        internal UInt32[] InterfaceClass, InterfaceType;
        internal UInt32[] MemberRefClass;
        internal UInt32[] AttributeParent, AttributeType, AttributeValue;
        internal UInt32[] PropertyMapParent, PropertyMapList;
        internal String[] PropertyName;
        internal UInt32[] PropertySignature;
        /// <summary>
        /// One entry per Property row, in the same order; the MethodSemantics loop fills in the
        /// getter and setter MethodDef row ids.
        /// </summary>
        internal PropertyContainer[] PropertyAccessors;
        internal UInt32[] TypeSpecSignature;
        /// <summary>
        /// Stays null when the scope has no Assembly row.
        /// </summary>
        internal String AssemblyName;
        /// <summary>
        /// Row i says that TypeDef NestedType[i] is nested in TypeDef EnclosingType[i].
        /// </summary>
        internal UInt32[] NestedType, EnclosingType;
        internal UInt32[] GenericParamOwner;
        internal String[] GenericParamName;

        /// <summary>
        /// Reads the #~ tables of <paramref name="metaData"/>.
        /// </summary>
        internal MetaDataScope(AssemblyParser.MetaData metaData)
        {
            if (metaData == null)
                throw new ArgumentNullException("metaData");

            // TableRowsInfo below reads the header from this reader and leaves it at the first
            // row, which the loops then consume.
            ByteReader reader = metaData.GetByteReaderForStream("#~");
            this.m_Strings = metaData.GetByteReaderForStream("#Strings");
            this.m_Blobs = metaData.GetByteReaderForStream("#Blob");
            TableRowsInfo rows = new TableRowsInfo(reader);
            // Passed to every heap index read so that each index takes 2 or 4 bytes, as the header
            // selects.
            byte heapSizes = rows.HeapSizes;
            // Tables are stored in table number order; the rows of tables the model does not read
            // are read only to pass over them (a #~ stream has no FieldPtr or MethodPtr rows).
            for (uint i = 0; i < rows[TableType.Module].RowsCount; i++)
            {
                // Module row: Generation, then the Name index and three #GUID indexes; none are
                // kept.
                reader.ReadUInt16();
                reader.ReadIndexForStringHeap(heapSizes);
                for (int j = 0; j < 3; j++)
                    reader.ReadIndexForGuidHeap(heapSizes);
            }
            // Each table read the same way: allocate every column array at the row count, then
            // fill one row per pass; a count of 0 leaves empty arrays.
            int count = (int)rows[TableType.TypeRef].RowsCount;
            this.TypeRefScope = new UInt32[count];
            this.TypeRefName = new String[count];
            this.TypeRefNamespace = new String[count];
            for (int i = 0; i < count; i++)
            {
                this.TypeRefScope[i] = reader.ReadResolutionScope(rows);
                this.TypeRefName[i] = GetString(reader.ReadIndexForStringHeap(heapSizes));
                this.TypeRefNamespace[i] = GetString(reader.ReadIndexForStringHeap(heapSizes));
            }
            count = (int)rows[TableType.TypeDef].RowsCount;
            this.TypeFlags = new UInt32[count];
            this.TypeName = new String[count];
            this.TypeNamespace = new String[count];
            this.TypeExtends = new UInt32[count];
            this.TypeFieldList = new UInt32[count];
            this.TypeMethodList = new UInt32[count];
            for (int i = 0; i < count; i++)
            {
                // A TypeDef row holds Flags, Name, Namespace, Extends and the first Field and
                // MethodDef row ids, read in this order.
                this.TypeFlags[i] = reader.ReadUInt32();
                this.TypeName[i] = GetString(reader.ReadIndexForStringHeap(heapSizes));
                this.TypeNamespace[i] = GetString(reader.ReadIndexForStringHeap(heapSizes));
                this.TypeExtends[i] = reader.ReadTypeDefOrRef(rows);
                this.TypeFieldList[i] = reader.ReadTableIndex(TableType.Field, rows);
                this.TypeMethodList[i] = reader.ReadTableIndex(TableType.MethodDef, rows);
            }
            count = (int)rows[TableType.Field].RowsCount;
            this.FieldFlags = new UInt16[count];
            this.FieldName = new String[count];
            this.FieldSignature = new UInt32[count];
            for (int i = 0; i < count; i++)
            {
                this.FieldFlags[i] = reader.ReadUInt16();
                this.FieldName[i] = GetString(reader.ReadIndexForStringHeap(heapSizes));
                this.FieldSignature[i] = reader.ReadIndexForBlobHeap(heapSizes);
            }
            count = (int)rows[TableType.MethodDef].RowsCount;
            this.m_MethodFlags = new UInt16[count];
            this.MethodName = new String[count];
            this.MethodSignature = new UInt32[count];
            this.MethodParamList = new UInt32[count];
            // Bounded by the flags array, which has the same length as count.
            for (int i = 0; i < this.m_MethodFlags.Length; i++)
            {
                reader.ReadUInt32(); // RVA
                reader.ReadUInt16(); // ImplFlags
                // Flags holds the member access in its low three bits, which IsInvisibleMember
                // tests.
                this.m_MethodFlags[i] = reader.ReadUInt16();
                this.MethodName[i] = GetString(reader.ReadIndexForStringHeap(heapSizes));
                this.MethodSignature[i] = reader.ReadIndexForBlobHeap(heapSizes);
                this.MethodParamList[i] = reader.ReadTableIndex(TableType.Param, rows);
            }
            count = (int)rows[TableType.Param].RowsCount;
            this.ParamFlags = new UInt16[count];
            this.ParamSequence = new UInt16[count];
            this.ParamName = new String[count];
            for (int i = 0; i < count; i++)
            {
                this.ParamFlags[i] = reader.ReadUInt16();
                this.ParamSequence[i] = reader.ReadUInt16();
                this.ParamName[i] = GetString(reader.ReadIndexForStringHeap(heapSizes));
            }
            count = (int)rows[TableType.InterfaceImpl].RowsCount;
            this.InterfaceClass = new UInt32[count];
            this.InterfaceType = new UInt32[count];
            for (int i = 0; i < count; i++)
            {
                this.InterfaceClass[i] = reader.ReadTableIndex(TableType.TypeDef, rows);
                this.InterfaceType[i] = reader.ReadTypeDefOrRef(rows);
            }
            count = (int)rows[TableType.MemberRef].RowsCount;
            this.MemberRefClass = new UInt32[count];
            for (int i = 0; i < count; i++)
            {
                // Only the parent is kept; Name and Signature are read just to move past them.
                this.MemberRefClass[i] = reader.ReadMemberRefParent(rows);
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadIndexForBlobHeap(heapSizes);
            }
            for (uint i = 0; i < rows[TableType.Constant].RowsCount; i++)
            {
                // The Type byte and its padding byte are read together as two bytes.
                reader.ReadUInt16(); // Type and padding
                reader.ReadHasConstant(rows);
                reader.ReadIndexForBlobHeap(heapSizes);
            }
            // A CustomAttribute row: Parent, the attribute's constructor, and the #Blob index of
            // its value.
            count = (int)rows[TableType.CustomAttribute].RowsCount;
            this.AttributeParent = new UInt32[count];
            this.AttributeType = new UInt32[count];
            this.AttributeValue = new UInt32[count];
            for (int i = 0; i < count; i++)
            {
                this.AttributeParent[i] = reader.ReadHasCustomAttribute(rows);
                this.AttributeType[i] = reader.ReadCustomAttributeType(rows);
                this.AttributeValue[i] = reader.ReadIndexForBlobHeap(heapSizes);
            }
            for (uint i = 0; i < rows[TableType.FieldMarshal].RowsCount; i++)
            {
                reader.ReadHasFieldMarshal(rows);
                reader.ReadIndexForBlobHeap(heapSizes);
            }
            for (uint i = 0; i < rows[TableType.DeclSecurity].RowsCount; i++)
            {
                reader.ReadUInt16();
                reader.ReadHasDeclSecurity(rows);
                reader.ReadIndexForBlobHeap(heapSizes);
            }
            for (uint i = 0; i < rows[TableType.ClassLayout].RowsCount; i++)
            {
                reader.ReadUInt16();
                reader.ReadUInt32();
                reader.ReadTableIndex(TableType.TypeDef, rows);
            }
            for (uint i = 0; i < rows[TableType.FieldLayout].RowsCount; i++)
            {
                reader.ReadUInt32();
                reader.ReadTableIndex(TableType.Field, rows);
            }
            for (uint i = 0; i < rows[TableType.StandAloneSig].RowsCount; i++)
                reader.ReadIndexForBlobHeap(heapSizes);
            for (uint i = 0; i < rows[TableType.EventMap].RowsCount; i++)
            {
                reader.ReadTableIndex(TableType.TypeDef, rows);
                reader.ReadTableIndex(TableType.Event, rows);
            }
            for (uint i = 0; i < rows[TableType.Event].RowsCount; i++)
            {
                reader.ReadUInt16();
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadTypeDefOrRef(rows);
            }
            count = (int)rows[TableType.PropertyMap].RowsCount;
            this.PropertyMapParent = new UInt32[count];
            this.PropertyMapList = new UInt32[count];
            for (int i = 0; i < count; i++)
            {
                // PropertyMap row i gives a TypeDef and the first Property row id of its run of
                // properties.
                this.PropertyMapParent[i] = reader.ReadTableIndex(TableType.TypeDef, rows);
                this.PropertyMapList[i] = reader.ReadTableIndex(TableType.Property, rows);
            }
            count = (int)rows[TableType.Property].RowsCount;
            this.PropertyName = new String[count];
            this.PropertySignature = new UInt32[count];
            this.PropertyAccessors = new PropertyContainer[count];
            for (int i = 0; i < count; i++)
            {
                // Property Flags are not kept.
                reader.ReadUInt16();
                this.PropertyName[i] = GetString(reader.ReadIndexForStringHeap(heapSizes));
                this.PropertySignature[i] = reader.ReadIndexForBlobHeap(heapSizes);
                this.PropertyAccessors[i] = new PropertyContainer();
            }
            // Property rows come before MethodSemantics in table order, so PropertyAccessors is
            // already filled when these rows are read.
            for (uint i = 0; i < rows[TableType.MethodSemantics].RowsCount; i++)
            {
                UInt16 semantics = reader.ReadUInt16();
                UInt32 method = reader.ReadTableIndex(TableType.MethodDef, rows);
                UInt32 association = reader.ReadHasSemantics(rows);
                // HasSemantics: tag bit 1 is a Property; semantics 1 is its setter, 2 its getter.
                if ((association & 1) == 0)
                    continue;
                // The high bits give the Property row id; for association 0x0B the tag is 1 and
                // the row id is 5, so the entry is PropertyAccessors[4].
                PropertyContainer property = this.PropertyAccessors[(association >> 1) - 1];
                // Any other semantics, such as an Other method, is dropped.
                if (semantics == 1)
                    property.Setter = method;
                else if (semantics == 2)
                    property.Getter = method;
            }
            for (uint i = 0; i < rows[TableType.MethodImpl].RowsCount; i++)
            {
                reader.ReadTableIndex(TableType.TypeDef, rows);
                reader.ReadMethodDefOrRef(rows);
                reader.ReadMethodDeclaration(rows);
            }
            for (uint i = 0; i < rows[TableType.ModuleRef].RowsCount; i++)
                reader.ReadIndexForStringHeap(heapSizes);
            count = (int)rows[TableType.TypeSpec].RowsCount;
            this.TypeSpecSignature = new UInt32[count];
            for (int i = 0; i < count; i++)
                this.TypeSpecSignature[i] = reader.ReadIndexForBlobHeap(heapSizes);
            for (uint i = 0; i < rows[TableType.ImplMap].RowsCount; i++)
            {
                reader.ReadUInt16();
                reader.ReadMemberForwarder(rows);
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadTableIndex(TableType.ModuleRef, rows);
            }
            for (uint i = 0; i < rows[TableType.FieldRVA].RowsCount; i++)
            {
                reader.ReadUInt32();
                reader.ReadTableIndex(TableType.Field, rows);
            }
            // A row holds HashAlgId, Version (four 2-byte parts), Flags, the PublicKey blob, Name
            // and Culture; only Name is kept, and with more than one row the last wins.
            for (uint i = 0; i < rows[TableType.Assembly].RowsCount; i++)
            {
                reader.ReadUInt32(); // HashAlgId
                reader.ReadUInt64(); // Version
                reader.ReadUInt32(); // Flags
                reader.ReadIndexForBlobHeap(heapSizes);
                this.AssemblyName = GetString(reader.ReadIndexForStringHeap(heapSizes));
                reader.ReadIndexForStringHeap(heapSizes);
            }
            for (uint i = 0; i < rows[TableType.AssemblyProcessor].RowsCount; i++)
                reader.ReadUInt32();
            // Each AssemblyOS row is three 4-byte values, so the loop runs three reads per row.
            for (uint i = 0; i < rows[TableType.AssemblyOS].RowsCount * 3; i++)
                reader.ReadUInt32();
            // An AssemblyRef row holds Version, Flags, PublicKeyOrToken, Name, Culture and
            // HashValue, all passed over.
            for (uint i = 0; i < rows[TableType.AssemblyRef].RowsCount; i++)
            {
                reader.ReadUInt64(); // Version
                reader.ReadUInt32(); // Flags
                reader.ReadIndexForBlobHeap(heapSizes);
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadIndexForBlobHeap(heapSizes);
            }
            for (uint i = 0; i < rows[TableType.AssemblyRefProcessor].RowsCount; i++)
            {
                reader.ReadUInt32();
                reader.ReadTableIndex(TableType.AssemblyRef, rows);
            }
            for (uint i = 0; i < rows[TableType.AssemblyRefOS].RowsCount; i++)
            {
                reader.ReadUInt64();
                reader.ReadUInt32();
                reader.ReadTableIndex(TableType.AssemblyRef, rows);
            }
            for (uint i = 0; i < rows[TableType.File].RowsCount; i++)
            {
                reader.ReadUInt32();
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadIndexForBlobHeap(heapSizes);
            }
            for (uint i = 0; i < rows[TableType.ExportedType].RowsCount; i++)
            {
                // Flags and TypeDefId, 4 bytes each, are passed over in one 8-byte read.
                reader.ReadUInt64(); // Flags, TypeDefId
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadImplementation(rows);
            }
            for (uint i = 0; i < rows[TableType.ManifestResource].RowsCount; i++)
            {
                // Offset and Flags, 4 bytes each, are passed over in one 8-byte read.
                reader.ReadUInt64(); // Offset, Flags
                reader.ReadIndexForStringHeap(heapSizes);
                reader.ReadImplementation(rows);
            }
            count = (int)rows[TableType.NestedClass].RowsCount;
            this.NestedType = new UInt32[count];
            this.EnclosingType = new UInt32[count];
            for (int i = 0; i < count; i++)
            {
                this.NestedType[i] = reader.ReadTableIndex(TableType.TypeDef, rows);
                this.EnclosingType[i] = reader.ReadTableIndex(TableType.TypeDef, rows);
            }
            // GenericParam is the last table read, so the rows of any table numbered after it are
            // left unread in the stream.
            count = (int)rows[TableType.GenericParam].RowsCount;
            this.GenericParamOwner = new UInt32[count];
            this.GenericParamName = new String[count];
            for (int i = 0; i < count; i++)
            {
                // Number and Flags, 2 bytes each, are passed over in one 4-byte read.
                reader.ReadUInt32(); // Number, Flags
                this.GenericParamOwner[i] = reader.ReadTypeOrMethodDef(rows);
                this.GenericParamName[i] = GetString(reader.ReadIndexForStringHeap(heapSizes));
            }
        }

        /// <summary>
        /// The UTF-8 string at <paramref name="index"/> of #Strings; an index may point into the
        /// middle of a longer string, whose tail it shares.
        /// </summary>
        private String GetString(UInt32 index)
        {
            // Index 0 yields the empty string, and so does every index when the scope has no
            // #Strings stream.
            if (index == 0 || this.m_Strings == null)
                return String.Empty;
            this.m_Strings.Position = (int)index;
            // Reads from the index up to the next zero byte; if the heap holds "MyType" plus a
            // zero byte at offset 1, then index 3 gives "Type".
            return Bytes.ToString(this.m_Strings.ReadWhile(b => b != 0));
        }

        /// <summary>
        /// A reader over the blob at <paramref name="index"/> of #Blob (such as a signature).
        /// </summary>
        internal ByteReader GetBlob(UInt32 index)
        {
            // Moves the shared #Blob reader, so a later call starts from its own index.
            this.m_Blobs.Position = (int)index;
            // The blob begins with its length prefix, which DecodeLengthByte decodes starting from
            // the first byte, leaving the reader at the blob's data.
            int length = ByteReader.DecodeLengthByte(this.m_Blobs, this.m_Blobs.ReadByte());
            // A zero length gives an empty reader without reading from the heap.
            return new ByteReader(length == 0 ? new Byte[0] : this.m_Blobs.Read(length));
        }

        /// <summary>
        /// The MethodDef flags of the method with row id <paramref name="methodRid"/>.
        /// </summary>
        internal UInt16 GetMethodFlags(UInt32 methodRid)
        {
            // The row id must lie between 1 and the MethodDef row count; 0 is not accepted here,
            // unlike in IsInvisibleMember.
            return this.m_MethodFlags[methodRid - 1];
        }

        /// <summary>
        /// Tells whether the method with row id <paramref name="methodRid"/> cannot be seen outside
        /// its assembly; row id 0 (no method) is not invisible.
        /// </summary>
        internal Boolean IsInvisibleMember(UInt32 methodRid)
        {
            // Row id 0 means no method and counts as visible.
            if (methodRid == 0)
                return false;
            // Flags 0x0086 mask to 6 (Public) and are visible; flags 0x0093 mask to 3 (Assembly),
            // which is below Family, so the method is invisible.
            return (this.m_MethodFlags[methodRid - 1] & MemberAccessMask) < Family;
        }
    }
}
