using System;
using System.Collections.Generic;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Represents the metadata root: signature, version and the stream headers.
    /// </summary>
    internal class MetaData
    {
        private const UInt32 Signature = 0x424A5342; // "BSJB"

        private Byte[] m_Data;
        private Dictionary<String, KeyValuePair<Int32, Int32>> m_Streams = new Dictionary<String, KeyValuePair<Int32, Int32>>();

        /// <summary>
        /// Reads the metadata root from <paramref name="data"/>; stream offsets are relative to its start.
        /// </summary>
        /// <exception cref="System.ArgumentException"><paramref name="data"/> does not start with the metadata signature.</exception>
        internal MetaData(Byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            this.m_Data = data;
            ByteReader reader = new ByteReader(data);
            if (reader.ReadUInt32() != Signature)
                throw new ArgumentException("Data does not start with the metadata signature.", "data");
            // MajorVersion, MinorVersion, Reserved.
            reader.Skip(8);
            // The version string (padded to 4 bytes), then Flags.
            reader.Skip(reader.ReadInt32() + 2);
            UInt16 streams = reader.ReadUInt16();
            for (int i = 0; i < streams; i++)
            {
                Int32 offset = reader.ReadInt32();
                Int32 size = reader.ReadInt32();
                this.m_Streams[reader.ReadHeaderName()] = new KeyValuePair<Int32, Int32>(offset, size);
            }
        }

        /// <summary>
        /// Gets a new reader over the stream <paramref name="name"/> (such as "#Strings"), or null when there is none.
        /// </summary>
        internal ByteReader GetByteReaderForStream(String name)
        {
            KeyValuePair<Int32, Int32> stream;
            if (!this.m_Streams.TryGetValue(name, out stream))
                return null;
            return new ByteReader(this.m_Data, stream.Key, stream.Value);
        }
    }
}
