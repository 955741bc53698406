/*
 * Reads the whole #Strings stream into a dictionary keyed by each string's starting byte offset,
 * decoding the bytes through Bytes.ToString. The constructor splits the stream at zero bytes with
 * ByteReader.ReadWhile and a predicate that carries state across calls. CleanUp releases the
 * references, so Strings returns null afterwards.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Represents the Strings heap.
    /// </summary>
    internal class StringsHeap
    {
        private MetaData m_MetaData;
        private ByteReader m_Reader;
        private Dictionary<UInt32, String> m_Strings;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringsHeap"/> class with the specified <see cref="MetaData"/>.
        /// </summary>
        /// <param name="metaData">The associated <see cref="MetaData"/>.</param>
        internal StringsHeap(MetaData metaData)
        {
            if (metaData == null)
                throw new ArgumentNullException("metaData");

            this.m_MetaData = metaData;
            this.m_Reader = metaData.GetByteReaderForStream("#Strings");
            this.m_Strings = new Dictionary<uint, string>();
            if (this.m_Reader == null)
                return;
            // This counter is shared with the predicate: accepting a zero byte sets it, and the
            // very next call then returns false, so each value ends with its own terminator.
            int nullTermFound = 0;
            while (!this.m_Reader.AtEndOfStream)
            {
                // For example, the bytes A, 0, B, 0 yield two values, each keeping its zero, which
                // Bytes.ToString trims.
                byte[] value = m_Reader.ReadWhile(b =>
                {
                    if (nullTermFound > 0)
                    {
                        nullTermFound--;
                        return false;
                    }

                    if (b == 0)
                    {
                        nullTermFound++;
                        return true;
                    }
                    return true;
                });
                try
                {
                    // The key comes from the reader position and assumes the reader stands just
                    // past the value; after reading B and its zero from offset 2 the position is
                    // 4, so the key is 4 - 2 = 2.
                    UInt32 start = (UInt32)(m_Reader.Position - value.Length);
                    this.m_Strings.Add(start, AssemblyParser.Bytes.ToString(value));
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        public void CleanUp()
        {
            this.m_MetaData = null;
            this.m_Reader = null;
            this.m_Strings = null;
        }

        internal Dictionary<UInt32, String> Strings
        {
            get { return this.m_Strings; }
        }
    }
}
