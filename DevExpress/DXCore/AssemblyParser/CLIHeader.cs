using System;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Represents the CLI header.
    /// </summary>
    internal class CLIHeader : Header
    {
        private UInt32 m_Cb;
        private Int16 m_MajorRuntimeVersion;
        private Int16 m_MinorRuntimeVersion;
        private DataDirectory m_MetaData;
        private UInt32 m_Flags;
        private UInt32 m_EntryPoint;
        private DataDirectory m_Resources;
        private DataDirectory m_StrongNameSignature;
        private DataDirectory m_CodeManagerTable;
        private DataDirectory m_VTableFixups;
        private DataDirectory m_ExportAddressTableJumps;
        private DataDirectory m_ManagedNativeHeader;

        /// <summary>
        /// Initializes a new instance of the <see cref="CLIHeader"/> class with the specified <see cref="PEImage"/>.
        /// </summary>
        /// <param name="peImage">The accociated <see cref="PEImage"/>.</param>
        internal CLIHeader(PEImage peImage)
            : base(peImage)
        {
            // Moves the reader to the CLI header before anything is read; the fields then have to
            // be read in their on-disk order.
            peImage.Reader.Position = peImage.ResolveRVA(peImage.OptionalHeader.DataDirectories[14].VirtualAddress);

            // Field order and sizes follow the on-disk layout; each DataDirectory consumes 8
            // bytes, so reordering these lines shifts every later field.
            this.m_Cb = this.ReadUInt32();
            this.m_MajorRuntimeVersion = this.ReadInt16();
            this.m_MinorRuntimeVersion = this.ReadInt16();
            this.m_MetaData = new DataDirectory(peImage);
            this.m_Flags = this.ReadUInt32();
            this.m_EntryPoint = this.ReadUInt32();
            this.m_Resources = new DataDirectory(peImage);
            this.m_StrongNameSignature = new DataDirectory(peImage);
            this.m_CodeManagerTable = new DataDirectory(peImage);
            this.m_VTableFixups = new DataDirectory(peImage);
            this.m_ExportAddressTableJumps = new DataDirectory(peImage);
            this.m_ManagedNativeHeader = new DataDirectory(peImage);
        }

        /// <summary>
        /// Gets the major version number of the minimum version of the runtime required to run the program..
        /// </summary>
        internal Int16 MajorRuntimeVersion
        {
            get { return this.m_MajorRuntimeVersion; }
        }

        /// <summary>
        /// Gets the minor version number of the minimum version of the runtime required to run the program.
        /// </summary>
        internal Int16 MinorRuntimeVersion
        {
            get { return this.m_MinorRuntimeVersion; }
        }

        /// <summary>
        /// Gets a Data Directory giving the RVA of the metadata.
        /// </summary>
        internal DataDirectory MetaData
        {
            get { return this.m_MetaData; }
        }
    }
}
