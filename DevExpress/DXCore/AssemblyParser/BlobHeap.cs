/*
 * Reads the whole #Blob stream of the metadata up front into a dictionary keyed by each blob's
 * byte offset within the stream. The constructor walks the stream from start to end. ReadBlob
 * decodes a length prefix through ByteReader.DecodeLengthByte and then reads that many bytes.
 * CleanUp drops every reference, after which Blobs returns null.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Represents the Blob heap.
    /// </summary>
    internal class BlobHeap
    {
        private MetaData m_MetaData;
        private ByteReader m_Reader;
        private Dictionary<UInt32, Byte[]> m_Blobs;

        /// <summary>
        /// Initializes a new instance of the <see cref="BlobHeap"/> class with the specified <see cref="MetaData"/>.
        /// </summary>
        /// <param name="metaData">The associated <see cref="MetaData"/>.</param>
        internal BlobHeap(MetaData metaData)
        {
            if (metaData == null)
                throw new ArgumentNullException("metaData");

            this.m_MetaData = metaData;
            this.m_Reader = metaData.GetByteReaderForStream("#Blob");
            this.m_Blobs = new Dictionary<uint, byte[]>();
            // Metadata without a #Blob stream leaves the dictionary empty rather than failing.
            if (this.m_Reader == null)
                return;
            while (!this.m_Reader.AtEndOfStream)
            {
                // The key is taken before the length prefix is read, so it is the offset of the
                // prefix, the position a blob index points at.
                UInt32 start = (UInt32)m_Reader.Position;
                Byte[] blob = ReadBlob();
                this.m_Blobs.Add(start, blob);
            }
        }

        private Byte[] ReadBlob()
        {
            Byte firstByte = this.m_Reader.ReadByte();
            Int32 length = ByteReader.DecodeLengthByte(this.m_Reader, firstByte);
            // A zero decoded length stores the prefix byte alone as the blob, so every entry holds
            // at least one byte.
            if (length == 0)
                return new Byte[] { firstByte };
            return this.m_Reader.Read(length);
        }

        public void CleanUp()
        {
            this.m_MetaData = null;
            this.m_Reader = null;
            this.m_Blobs = null;
        }

        internal Dictionary<UInt32, Byte[]> Blobs
        {
            get { return this.m_Blobs; }
        }
    }
}
