/*
 * Reads the whole #GUID stream into a dictionary keyed by each GUID's byte offset in the stream,
 * taking consecutive 16-byte entries until the end. The constructor does all of the parsing.
 * CleanUp releases the references, so Guids returns null afterwards.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Represents the GUID heap.
    /// </summary>
    internal class GuidHeap
    {
        private MetaData m_MetaData;
        private ByteReader m_Reader;
        private Dictionary<UInt32, Guid> m_Guids;

        /// <summary>
        /// Initializes a new instance of the <see cref="GuidHeap"/> class with the specified <see cref="MetaData"/>.
        /// </summary>
        /// <param name="metaData">The associated <see cref="MetaData"/>.</param>
        internal GuidHeap(MetaData metaData)
        {
            if (metaData == null)
                throw new ArgumentNullException("metaData");

            this.m_MetaData = metaData;
            this.m_Reader = metaData.GetByteReaderForStream("#GUID");
            this.m_Guids = new Dictionary<uint, Guid>();
            // Without a #GUID stream the dictionary stays empty.
            if (this.m_Reader == null)
                return;
            while (!this.m_Reader.AtEndOfStream)
            {
                // Keys are byte offsets, so they run 0, 16, 32 and so on, not entry numbers.
                UInt32 guidStart = (UInt32)m_Reader.Position;
                Guid g = ReadGuid();
                this.m_Guids.Add(guidStart, g);
            }
        }

        private Guid ReadGuid()
        {
            return new Guid(this.m_Reader.Read(16));
        }

        public void CleanUp()
        {
            this.m_MetaData = null;
            this.m_Reader = null;
            this.m_Guids = null;
        }

        internal Dictionary<UInt32, Guid> Guids
        {
            get { return this.m_Guids; }
        }
    }
}
