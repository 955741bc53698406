using System;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Base class for headers read from a <see cref="PEImage"/>.
    /// </summary>
    internal abstract class Header
    {
        /// <summary>
        /// Every header shares the image's reader, so each constructor reads from wherever the
        /// reader position was left.
        /// </summary>
        private PEImage m_PEImage;

        /// <summary>
        /// Initializes a new instance of the <see cref="Header"/> class with the specified <see cref="PEImage"/>.
        /// </summary>
        /// <param name="peImage">The associated <see cref="PEImage"/>.</param>
        internal Header(PEImage peImage)
        {
            if (peImage == null)
                throw new ArgumentNullException("peImage");

            this.m_PEImage = peImage;
        }

        /// <summary>
        /// Each read moves the shared reader position forward.
        /// </summary>
        protected Byte[] ReadBytes(Int32 count)
        {
            return this.m_PEImage.Reader.Read(count);
        }

        protected Byte ReadByte()
        {
            return this.m_PEImage.Reader.ReadByte();
        }

        protected Int16 ReadInt16()
        {
            return this.m_PEImage.Reader.ReadInt16();
        }

        protected UInt16 ReadUInt16()
        {
            return this.m_PEImage.Reader.ReadUInt16();
        }

        protected Int32 ReadInt32()
        {
            return this.m_PEImage.Reader.ReadInt32();
        }

        protected UInt32 ReadUInt32()
        {
            return this.m_PEImage.Reader.ReadUInt32();
        }

        protected Int64 ReadInt64()
        {
            return this.m_PEImage.Reader.ReadInt64();
        }

        protected UInt64 ReadUInt64()
        {
            return this.m_PEImage.Reader.ReadUInt64();
        }

        /// <summary>
        /// Gets the associated <see cref="PEImage"/>.
        /// </summary>
        protected PEImage PEImage
        {
            get { return this.m_PEImage; }
        }
    }
}
