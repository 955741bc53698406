/*
 * Reads values from a window of a byte array through a cursor, for the metadata parsers that walk
 * streams and table rows. The cursor state is m_Data, m_Start, m_End and m_Position, and the
 * Position property shows it relative to the window start. Read, ReadWhile, Skip, ReadHeaderName
 * and the Position setter move the cursor through SetPosition, which clamps to the window. The
 * fixed-width reads and ReadByte check their bounds first and then advance m_Position themselves.
 * The index helpers turn the HeapSizes byte or table row counts into a 2- or 4-byte width, and a
 * Read, Skip or Get...Size method then reads, steps over or measures that width.
 */
using System;
using System.IO;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// The array is stored by reference and not copied, so changes made to it later are visible
    /// through the reader.
    /// </summary>
    internal class ByteReader
    {
        /// <summary>
        /// 65535 is the largest row count or coded value that still fits a 2-byte index; anything
        /// larger needs 4 bytes.
        /// </summary>
        private const Int32 CONST_TwoBytes = ushort.MaxValue;

        /// <summary>
        /// The whole backing array; every read indexes it with absolute offsets.
        /// </summary>
        private Byte[] m_Data;
        /// <summary>
        /// First byte of the window; Position and AtStartOfStream are measured from here.
        /// </summary>
        private Int32 m_Start;
        /// <summary>
        /// Exclusive end of the window; the byte at m_End is never read.
        /// </summary>
        private Int32 m_End;
        /// <summary>
        /// Absolute index of the next byte to read, between m_Start and m_End as long as the window
        /// lies inside the array.
        /// </summary>
        private Int32 m_Position;

        #region Constructors
        /// <summary>
        /// start and length are not checked against data.Length; positions stay within start and
        /// start + length.
        /// </summary>
        internal ByteReader(Byte[] data, Int32 start, Int32 length)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            m_Data = data;
            m_Start = start;
            m_End = start + length;
            // The cursor starts at the window start, so Position reads 0 right after construction.
            this.m_Position = m_Start;
        }

        /// <summary>
        /// The window is the whole array, from 0 up to data.Length.
        /// </summary>
        internal ByteReader(Byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            m_Data = data;
            m_Start = 0;
            m_End = data.Length;
            this.m_Position = 0;
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Relative moves go through SetPosition, so they are clamped the same way as absolute
        /// ones.
        /// </summary>
        private void AdjustPosition(Int32 adjustment)
        {
            SetPosition(this.m_Position + adjustment);
        }

        /// <summary>
        /// Clamps instead of throwing, so moving past either end leaves the position at the nearest
        /// bound.
        /// </summary>
        private void SetPosition(Int32 value)
        {
            this.m_Position = value;

            if (this.m_Position < m_Start)
                this.m_Position = m_Start;
            else if (this.m_Position > m_End)
                this.m_Position = m_End;
        }

        /// <summary>
        /// Moves forward without copying anything; SkipByMode uses it to step over index columns
        /// whose value is not needed.
        /// </summary>
        internal void Skip(Int32 count)
        {
            // Zero or negative counts are rejected, as are counts that run past the end.
            if (count <= 0 || (this.m_Position + count) > m_End)
                throw new ArgumentOutOfRangeException("count");

            AdjustPosition(count);
        }

        /// <summary>
        /// Takes count bytes starting at the cursor through ArrayEx.Copy and then advances. For
        /// example, at Position 4 in a 16-byte window Read(12) succeeds and leaves AtEndOfStream
        /// true, while Read(13) throws.
        /// </summary>
        internal Byte[] Read(Int32 count)
        {
            // The check runs before the copy, so a rejected call leaves the cursor where it was.
            if (count <= 0 || (this.m_Position + count) > m_End)
                throw new ArgumentOutOfRangeException("count");

            Byte[] bytes = Common.ArrayEx.Copy(m_Data, this.m_Position, count);
            AdjustPosition(count);
            return bytes;
        }

        /// <summary>
        /// Reads bytes from the cursor while the predicate accepts them and stops on the first byte
        /// it rejects, which is not consumed and stays under the cursor. It throws only when the
        /// cursor is already at the end.
        /// </summary>
        internal Byte[] ReadWhile(Predicate<Byte> predicate)
        {
            if (AtEndOfStream)
                throw new InvalidOperationException("Can't read past end of stream.");

            // When the very first byte fails the predicate, bytesRead is 0 and the cursor does not
            // move.
            int bytesRead = 0;
            // Reaching m_End stops the read like a byte the predicate rejects; the byte at m_End
            // lies past the window and is not looked at.
            for (int i = this.m_Position; i <= m_End; i++)
            {
                if (i == m_End || !predicate(m_Data[i]))
                {
                    bytesRead = i - this.m_Position;
                    break;
                }
            }

            Byte[] bytes = Common.ArrayEx.Copy(m_Data, this.m_Position, bytesRead);

            AdjustPosition(bytesRead);

            return bytes;
        }

        /// <summary>
        /// Reads a zero-terminated stream header name and moves past the terminator and the
        /// padding. The cursor then sits on a 4-byte boundary counted from where the name started,
        /// which is where the next header field begins.
        /// </summary>
        internal string ReadHeaderName()
        {
            if (AtEndOfStream)
                throw new InvalidOperationException("Can't read past end of stream.");

            byte b;
            int bytesRead = 0;
            // The terminating zero is part of the copy, and Bytes.ToString trims it afterwards.
            do
            {
                b = m_Data[this.m_Position + bytesRead];
                bytesRead++;
            }
            while (b != 0);

            byte[] bytes = Common.ArrayEx.Copy(m_Data, this.m_Position, bytesRead);
            string result = AssemblyParser.Bytes.ToString(bytes);

            // Stream header names are padded to a 4-byte boundary; for example "#~" plus its
            // terminator is 3 bytes, so 1 pad byte follows.
            int padBytesCount = GetPaddingBytes(bytesRead);
            bytesRead += padBytesCount;

            // The move is clamped, so padding that would run past the window leaves the cursor at
            // m_End.
            AdjustPosition(bytesRead);

            return result;
        }

        private int GetPaddingBytes(int bytesCount)
        {
            if (bytesCount == 0)
                return 0;
            // For example 5 bytes gives remainder 1, so 3 pad bytes; 8 bytes needs none.
            int remainder = bytesCount % 4;
            if (remainder == 0)
                return 0;
            return 4 - remainder;
        }

        /// <summary>
        /// Only the exact end position is rejected; the cursor is advanced by one directly, without
        /// going through SetPosition.
        /// </summary>
        internal byte ReadByte()
        {
            if (AtEndOfStream)
                throw new InvalidOperationException("Can't read past end of stream.");

            byte b = m_Data[this.m_Position];
            this.m_Position++;
            return b;
        }

        /// <summary>
        /// Reads one byte at a time through ReadByte. If the bytes run out partway, the call throws
        /// InvalidOperationException after the earlier bytes have been consumed. A zero or negative
        /// count returns null, not an empty array.
        /// </summary>
        internal byte[] ReadBytes(int bytesNumber)
        {
            if (bytesNumber <= 0)
                return null;

            byte[] result = new byte[bytesNumber];
            for(int i = 0; i < bytesNumber; i++)
            {
                result[i] = ReadByte();
            }
            return result;
        }

        internal Int16 ReadInt16()
        {
            // Two bytes must remain before the end; reads are little-endian through BitConverter
            // on the platforms .NET Framework runs on.
            if (m_Position > (m_End - 2))
                throw new InvalidOperationException("Can't read past end of stream.");

            Int16 result = BitConverter.ToInt16(m_Data, this.m_Position);
            this.m_Position += 2;
            return result;
        }

        /// <summary>
        /// Same bound rule as ReadInt16: with m_End at 10, position 8 is the last one allowed, and
        /// position 9 throws.
        /// </summary>
        internal UInt16 ReadUInt16()
        {
            if (m_Position > (m_End - 2))
                throw new InvalidOperationException("Can't read past end of stream.");

            UInt16 result = BitConverter.ToUInt16(m_Data, this.m_Position);
            this.m_Position += 2;
            return result;
        }

        /// <summary>
        /// Four bytes must remain before the end, so with m_End at 10 the last allowed position is
        /// 6.
        /// </summary>
        internal Int32 ReadInt32()
        {
            if (m_Position > (m_End - 4))
                throw new InvalidOperationException("Can't read past end of stream.");

            Int32 result = BitConverter.ToInt32(m_Data, this.m_Position);
            this.m_Position += 4;
            return result;
        }

        internal UInt32 ReadUInt32()
        {
            if (m_Position > (m_End - 4))
                throw new InvalidOperationException("Can't read past end of stream.");

            UInt32 result = BitConverter.ToUInt32(m_Data, this.m_Position);
            this.m_Position += 4;
            return result;
        }

        /// <summary>
        /// Eight bytes must remain before the end, so with m_End at 16 the last allowed position is
        /// 8.
        /// </summary>
        internal Int64 ReadInt64()
        {
            if (m_Position > (m_End - 8))
                throw new InvalidOperationException("Can't read past end of stream.");

            Int64 result = BitConverter.ToInt64(m_Data, this.m_Position);
            this.m_Position += 8;
            return result;
        }

        internal UInt64 ReadUInt64()
        {
            if (m_Position > (m_End - 8))
                throw new InvalidOperationException("Can't read past end of stream.");

            UInt64 result = BitConverter.ToUInt64(m_Data, this.m_Position);
            this.m_Position += 8;
            return result;
        }

        /// <summary>
        /// Compressed length: 0xxxxxxx is one byte, 10xxxxxx uses 2 bytes, anything else uses 4
        /// bytes. For example 0x81 0x00 gives 256.
        /// </summary>
        internal static int DecodeLengthByte(ByteReader reader, byte encodedByte)
        {
            // One-byte form: values 0 to 127 come back unchanged, and no further byte is read.
            if ((encodedByte & 0x80) == 0)
                return encodedByte;
            // Two-byte form: reader must sit just after encodedByte. For example, 0x80 0x80 gives
            // (0 << 8) | 0x80 = 128, the smallest value this form holds.
            if((encodedByte & 0xC0)== 0x80)
                return ((encodedByte & 0x3F) << 8 | reader.ReadByte());
            // The 4-byte form takes 6 bits from the first byte and 8 from each of the three bytes
            // that follow.
            return (encodedByte & 0x3F) << 24 | reader.ReadByte() << 16 | (reader.ReadByte() << 8 | reader.ReadByte());
        }
        #endregion		

        #region Internal Properties
        internal int Position
        { 
            // Position is relative to m_Start, so heap offsets are counted from the start of their
            // own stream.
            get { return m_Position - m_Start; }
            // Setting goes through SetPosition, so an out-of-range value lands on the nearest
            // bound instead of throwing. For example, Position = -5 gives 0.
            set { SetPosition(m_Start + value); } 
        }

        /// <summary>
        /// True before anything has been read, or after the cursor has been set back to 0.
        /// </summary>
        internal bool AtStartOfStream
        { 
            get { return m_Position == m_Start; } 
        }

        /// <summary>
        /// An empty window is at its end from construction, so ReadByte, ReadWhile and
        /// ReadHeaderName throw at once on it.
        /// </summary>
        internal bool AtEndOfStream
        { 
            get { return m_Position == m_End; }
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Reads the whole stream to its end into a new array through Bytes.FromStream and wraps
        /// that array as a whole-array window.
        /// </summary>
        internal static ByteReader FromStream(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            return new ByteReader(Bytes.FromStream(stream));
        }
        #endregion

        #region Coded token

        /// <summary>
        /// Indexed by the number of tables a coded index can refer to; each entry is the tag bit
        /// count, ceil(log2(n)). For example 3 tables need 2 bits and 5 tables need 3.
        /// </summary>
        private static int[] CodedTokenBits = new int[]
        {
            0,
            1,
            1,
            2,
            2,
            3,
            3,
            3,
            3,
            4,
            4,
            4,
            4,
            4,
            4,
            4,
            4,
            /*17*/5,
            5,
            5,
            5,
            5,
            5,
            5,
            5,
            5,
            5,
            5,
            5,
            5,
            5,
            5,
            5 /*32*/
        };

        #endregion

        #region Indexes of table and coded indexes

        internal static ReadMode GetModeByIndexSizeForStringHeap(byte heapSize)
        {
            // Bit 0 of the HeapSizes byte selects 4-byte #Strings indexes.
            if ((heapSize & 1) == 0)
                return ReadMode.UInt16;

            return ReadMode.UInt32;
        }

        internal static ReadMode GetModeByIndexSizeForGuidHeap(byte heapSize)
        {
            // Bit 1 of HeapSizes selects 4-byte #GUID indexes.
            if ((heapSize & 2) == 0)
                return ReadMode.UInt16;

            return ReadMode.UInt32;
        }

        public static ReadMode GetModeByIndexSizeForBlobHeap(byte heapSize)
        {
            // Bit 2 of HeapSizes selects 4-byte #Blob indexes.
            if ((heapSize & 4) == 0)
                return ReadMode.UInt16;

            return ReadMode.UInt32;
        }

        /// <summary>
        /// The Get...Size methods only work out a column width and leave the cursor alone, so
        /// callers can add up row sizes; the matching Read methods consume that same width.
        /// </summary>
        internal uint GetIndexForStringHeapSize(byte heapSize)
        {
            ReadMode mode = GetModeByIndexSizeForStringHeap(heapSize);
            return GetByModeSize(mode);
        }

        /// <summary>
        /// For example, HeapSizes 0x01 makes this read 4 bytes, while 0x06 leaves it at 2.
        /// </summary>
        internal uint ReadIndexForStringHeap(byte heapSize)
        {
            ReadMode mode = GetModeByIndexSizeForStringHeap(heapSize);
            return ReadByMode(mode);
        }

        /// <summary>
        /// Advances 2 or 4 bytes without returning the index.
        /// </summary>
        internal void SkipIndexForGuidHeap(byte heapSize)
        {
            ReadMode mode = GetModeByIndexSizeForGuidHeap(heapSize);
            SkipByMode(mode);
        }

        internal uint ReadIndexForGuidHeap(byte heapSize)
        {
            ReadMode mode = GetModeByIndexSizeForGuidHeap(heapSize);
            return ReadByMode(mode);
        }

        internal uint GetIndexForBlobHeapSize(byte heapSize)
        {
            ReadMode mode = GetModeByIndexSizeForBlobHeap(heapSize);
            return GetByModeSize(mode);
        }

        internal uint ReadIndexForBlobHeap(byte heapSize)
        {
            ReadMode mode = GetModeByIndexSizeForBlobHeap(heapSize);
            return ReadByMode(mode);
        }

        /// <summary>
        /// Returns the raw coded value with its tag still in it; nothing here splits tag from row.
        /// Two tables give 1 tag bit, so if Event has 40000 rows, 40000 &lt;&lt; 1 = 80000 and 4
        /// bytes are read.
        /// </summary>
        internal uint ReadHasSemantics(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.Event, TableType.Property });
            return ReadByMode(mode);
        }

        internal uint GetMethodDefOrRefSize(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.MethodDef, TableType.MemberRef });
            return GetByModeSize(mode);
        }

        internal uint ReadMethodDefOrRef(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.MethodDef, TableType.MemberRef });
            return ReadByMode(mode);
        }

        /// <summary>
        /// Three tables give 2 tag bits, so the value fits 2 bytes while the largest of File,
        /// AssemblyRef and ExportedType has at most 16383 rows.
        /// </summary>
        internal uint ReadImplementation(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.File, TableType.AssemblyRef, TableType.ExportedType });
            return ReadByMode(mode);
        }

        /// <summary>
        /// Uses the same table set as ReadMethodDefOrRef, so both read the same width.
        /// </summary>
        internal uint ReadMethodDeclaration(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.MethodDef, TableType.MemberRef });
            return ReadByMode(mode);
        }

        /// <summary>
        /// Four tables still give 2 tag bits: 16383 &lt;&lt; 2 = 65532 fits 2 bytes, while 16384
        /// &lt;&lt; 2 = 65536 needs 4.
        /// </summary>
        internal uint ReadResolutionScope(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.Module, TableType.ModuleRef, TableType.AssemblyRef, TableType.TypeRef });
            return ReadByMode(mode);
        }

        internal uint GetMemberForwarderSize(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.Field, TableType.MethodDef });
            return GetByModeSize(mode);
        }

        internal uint ReadMemberForwarder(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.Field, TableType.MethodDef });
            return ReadByMode(mode);
        }

        internal uint GetTypeDefOrRefSize(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.TypeDef, TableType.TypeRef, TableType.TypeSpec });
            return GetByModeSize(mode);
        }

        internal uint ReadTypeDefOrRef(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.TypeDef, TableType.TypeRef, TableType.TypeSpec });
            return ReadByMode(mode);
        }

        /// <summary>
        /// Five tables give 3 tag bits: 8191 &lt;&lt; 3 = 65528 stays at 2 bytes, while 8192
        /// &lt;&lt; 3 = 65536 switches to 4.
        /// </summary>
        internal uint ReadMemberRefParent(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.TypeDef, TableType.TypeRef, TableType.ModuleRef, TableType.MethodDef, TableType.TypeSpec });
            return ReadByMode(mode);
        }

        internal uint GetHasConstantSize(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.Param, TableType.Field, TableType.Property });
            return GetByModeSize(mode);
        }

        internal uint ReadHasConstant(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.Param, TableType.Field, TableType.Property });
            return ReadByMode(mode);
        }

        /// <summary>
        /// Nineteen tables give 5 tag bits: 2047 rows gives 65504 and stays at 2 bytes, while 2048
        /// gives 65536 and needs 4.
        /// </summary>
        internal uint ReadHasCustomAttribute(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.MethodDef, TableType.Field, TableType.TypeRef, TableType.TypeDef, TableType.Param
                                                                               , TableType.InterfaceImpl, TableType.MemberRef, TableType.Module, TableType.DeclSecurity, TableType.Property, TableType.Event
                                                                               , TableType.StandAloneSig, TableType.ModuleRef, TableType.TypeSpec, TableType.Assembly, TableType.AssemblyRef, TableType.File
                                                                               , TableType.ExportedType, TableType.ManifestResource });
            return ReadByMode(mode);
        }

        internal uint ReadCustomAttributeType(TableRowsInfo rowsNumbers)
        {
            // TableType.None fills a slot in the tag set, so the tag count is 5 (3 bits), but it
            // adds no rows.
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.TypeRef, TableType.TypeDef, TableType.MethodDef, TableType.MemberRef, TableType.None });
            return ReadByMode(mode);
        }

        /// <summary>
        /// Steps over a value without reading it. It shares its table set with ReadHasDeclSecurity,
        /// so both choose the same width.
        /// </summary>
        internal void SkipDeclSecurity(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.TypeDef, TableType.MethodDef, TableType.Assembly });
            SkipByMode(mode);
        }

        internal uint ReadHasDeclSecurity(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.TypeDef, TableType.MethodDef, TableType.Assembly });
            return ReadByMode(mode);
        }

        internal uint GetHasFieldMarshalSize(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.Field, TableType.Param });
            return GetByModeSize(mode);
        }

        internal uint ReadHasFieldMarshal(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.Field, TableType.Param });
            return ReadByMode(mode);
        }

        /// <summary>
        /// Two tables give 1 tag bit, so 2 bytes cover up to 32767 rows (32767 &lt;&lt; 1 = 65534).
        /// </summary>
        internal uint ReadTypeOrMethodDef(TableRowsInfo rowsNumbers)
        {
            ReadMode mode = GetReadCodeTokenMode(rowsNumbers, new TableType[] { TableType.TypeDef, TableType.MethodDef });
            return ReadByMode(mode);
        }

        private int GetBitOffset(int tablesNumber)
        {
            // A table count beyond 32 uses 0 tag bits.
            if (CodedTokenBits.Length <= tablesNumber)
                return 0;
            return CodedTokenBits[tablesNumber];
        }

        internal uint GetTableIndexSize(TableType type, TableRowsInfo rowsNumbers)
        {
            ReadMode mode = ReadMode.UInt16;
            TableInfo tableInfo = rowsNumbers[type];
            uint count = tableInfo.RowsCount;
            // Plain table indexes switch to 4 bytes only when the row count exceeds 65535.
            if (count > CONST_TwoBytes)
                mode = ReadMode.UInt32;
            return GetByModeSize(mode);
        }

        /// <summary>
        /// Uses the same width rule as GetTableIndexSize but consumes the value. The two must
        /// match, or row sizes worked out ahead of time would drift from what is actually read.
        /// </summary>
        internal uint ReadTableIndex(TableType type, TableRowsInfo rowsNumbers)
        {
            ReadMode mode = ReadMode.UInt16;
            TableInfo tableInfo = rowsNumbers[type];
            uint count = tableInfo.RowsCount;
            if (count > CONST_TwoBytes)
                mode = ReadMode.UInt32;
            return ReadByMode(mode);
        }

        /// <summary>
        /// The coded index is 4 bytes when the largest row count, shifted left by the tag bits,
        /// exceeds 65535. For example 10000 rows across 3 tables gives 10000 &lt;&lt; 2 = 40000,
        /// which fits in 2 bytes, while 20000 &lt;&lt; 2 = 80000 needs 4.
        /// </summary>
        private ReadMode GetReadCodeTokenMode(TableRowsInfo rowsNumbers, params TableType[] types)
        {
            // Null input falls back to the 2-byte form.
            if (rowsNumbers == null || types == null)
                return ReadMode.UInt16;

            uint maxRowsNumber = 0;
            int bitOffset = GetBitOffset(types.Length);
            foreach (var type in types)
            {
                // None is skipped here, so it never reaches the row-count lookup.
                if (type == TableType.None)
                    continue;

                TableInfo tableInfo = rowsNumbers[type];
                uint count = tableInfo.RowsCount;
                if (count > maxRowsNumber)
                    maxRowsNumber = count;
            }

            uint result = maxRowsNumber << bitOffset;
            if (result > CONST_TwoBytes)
                return ReadMode.UInt32;

            return ReadMode.UInt16;
        }

        /// <summary>
        /// Reports the byte width of a mode; for UInt16, Int32 and UInt32 this matches what
        /// ReadByMode and SkipByMode consume.
        /// </summary>
        private uint GetByModeSize(ReadMode mode)
        {
            switch (mode)
            {
                case ReadMode.UInt16:
                    return 2;
                case ReadMode.Int32:
                case ReadMode.UInt32:
                    return 4;
            }
            // An unknown mode reports size 0; SkipByMode skips nothing and ReadByMode reads 4
            // bytes, so the three methods do not agree for it.
            return 0;
        }

        private void SkipByMode(ReadMode mode)
        {
            switch (mode)
            {
                case ReadMode.UInt16:
                    Skip(2);
                    break;
                case ReadMode.Int32:
                case ReadMode.UInt32:
                    Skip(4);
                    break;
            }
        }

        /// <summary>
        /// Int32 is read signed and then cast, which keeps its bits, so -1 comes back as
        /// 4294967295.
        /// </summary>
        private uint ReadByMode(ReadMode mode)
        {
            switch (mode)
            {
                case ReadMode.UInt16:
                    return ReadUInt16();
                case ReadMode.UInt32:
                    return ReadUInt32();
                case ReadMode.Int32:
                    return (uint)ReadInt32();
            }
            return ReadUInt32();
        }
        #endregion
    }
}
