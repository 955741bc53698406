using System;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Represents the ECMA-335 assembly file.
    /// </summary>
    internal class AssemblyFile
    {
        private MetaData m_MetaData;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyFile"/> with the specified <see cref="PEImage"/>.
        /// </summary>
        /// <param name="peImage">The <see cref="PEImage"/> of the assembly.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="peImage"/> is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="peImage"/> does not contain a CLI header.
        /// </exception>
        internal AssemblyFile(PEImage peImage)
        {
            if (peImage == null)
                throw new ArgumentNullException("peImage");

            // Data directory 14 is the CLI header entry of the optional header; a zero RVA means
            // the image carries no managed code.
            if (peImage.OptionalHeader.DataDirectories[14].VirtualAddress == 0)
                throw new ArgumentException("Image does not contain a CLI header.", "peImage");

            CLIHeader cliHeader = new CLIHeader(peImage);
            if (cliHeader.MetaData.VirtualAddress == 0)
                throw new ArgumentException("Image does not contain any metadata.", "peImage");

            // ResolveRVA turns the metadata RVA into a file offset, so the reader must be
            // positioned there before the raw metadata block is copied.
            peImage.Reader.Position = peImage.ResolveRVA(cliHeader.MetaData.VirtualAddress); // Set position to meta data.
            // Exactly Size bytes are copied, so MetaData works on its own buffer with offsets
            // relative to the metadata root.
            m_MetaData = new MetaData(peImage.Reader.Read(cliHeader.MetaData.Size));
        }

        /// <summary>
        /// Gets the metadata root of the assembly.
        /// </summary>
        internal MetaData MetaData
        {
            get { return m_MetaData; }
        }
    }
}
