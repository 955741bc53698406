/*
 * Checks the metadata reader against two kinds of input: this test assembly as built, whose type
 * names, module version id and one custom attribute blob are known from reflection and from the
 * types declared here, and small byte images written by hand. ReadMetaData follows the CLI
 * header's metadata directory to the metadata root, and the heap readers are built over that root.
 * Put lays little-endian integers into a synthetic PE file, which passes the PE reader but has no
 * CLI header.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DevExpress.DXCore.AssemblyParser;
using DevExpress.DXCore.MetaData.Internal;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Gives the assembly a custom attribute whose blob is known byte for byte, as ECMA-335 lays it
    /// out: the prolog 1, 0, the string length 10, the ten UTF-8 bytes of "blob-probe", then a
    /// two-byte zero count of named arguments.
    /// </summary>
    [Description("blob-probe")]
    public class AssemblyReaderTests
    {
        /// <summary>
        /// The "ç" makes the name come out right only if the strings heap is decoded as UTF-8.
        /// </summary>
        class Façade { }

        /// <summary>
        /// A protected getter, a private protected setter and an event with private accessors: one
        /// accessor reachable from outside the assembly, one not, and a member with none.
        /// </summary>
        class AccessorSample
        {
            protected int Value { get; private protected set; }
            event EventHandler Hidden;
        }

        static string TestsDll { get { return typeof(AssemblyReaderTests).Assembly.Location; } }

        // The path AssemblyFile takes from the CLI header to the metadata root.
        static MetaData ReadMetaData(PEImage pe, out CLIHeader cli)
        {
            cli = new CLIHeader(pe);
            // ResolveRVA turns the directory's relative virtual address into a file offset; the
            // CLI header has to be read first because the metadata directory comes from it.
            pe.Reader.Position = pe.ResolveRVA(cli.MetaData.VirtualAddress);
            return new MetaData(pe.Reader.Read(cli.MetaData.Size));
        }

        /// <summary>
        /// BitConverter gives the bytes low-order first on a little-endian machine, so copying the
        /// first size bytes writes a little-endian field: Put(image, 0x86, 1, 2) writes 01 00.
        /// </summary>
        static void Put(byte[] image, int at, long value, int size)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, image, at, size);
        }

        [Fact]
        public void ReadsCliHeaderAndHeapsOfBuiltAssembly()
        {
            PEImage pe = new PEImage(TestsDll);
            new AssemblyFile(pe);
            CLIHeader cli;
            MetaData metaData = ReadMetaData(pe, out cli);

            Assert.Equal(2, cli.MajorRuntimeVersion);
            Assert.Contains("AssemblyReaderTests", new StringsHeap(metaData).Strings.Values);
            Assert.Contains(typeof(AssemblyReaderTests).Module.ModuleVersionId, new GuidHeap(metaData).Guids.Values);
            byte[] attributeBlob = new byte[] { 1, 0, 10 }.Concat(Encoding.UTF8.GetBytes("blob-probe")).Concat(new byte[] { 0, 0 }).ToArray();
            Assert.Contains(new BlobHeap(metaData).Blobs.Values, blob => blob.SequenceEqual(attributeBlob));
        }

        [Fact]
        public void CliHeaderReadsExactlyItsSize()
        {
            PEImage pe = new PEImage(TestsDll);
            // Entry 14 of the optional header's data directories is the CLI header.
            DataDirectory directory = pe.OptionalHeader.DataDirectories[14];
            new CLIHeader(pe);
            // The reader must stand exactly Size bytes past the header's file offset, having
            // consumed neither more nor less.
            Assert.Equal(directory.Size, pe.Reader.Position - pe.ResolveRVA(directory.VirtualAddress));
        }

        [Fact]
        public void StringsHeapIsUtf8()
        {
            CLIHeader cli;
            MetaData metaData = ReadMetaData(new PEImage(TestsDll), out cli);
            Assert.Contains("Façade", new StringsHeap(metaData).Strings.Values);
        }

        [Fact]
        public void StringsHeapReadsToTheEndOfTheLastStream()
        {
            // A metadata root whose only (so last) stream is #Strings.
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // The metadata signature, then major and minor version 1 and 1 packed into one int,
            // then a reserved zero.
            writer.Write(0x424A5342);
            writer.Write(0x00010001);
            writer.Write(0);
            writer.Write(4);
            writer.Write(Encoding.ASCII.GetBytes("v4\0\0"));
            writer.Write(0x00010000);
            // The only stream header: data at offset 44, which is the 24-byte root plus this
            // 20-byte header, and size 6.
            writer.Write(44);
            writer.Write(6);
            // The name with its terminator is padded to 12 bytes to keep a 4-byte boundary.
            writer.Write(Encoding.ASCII.GetBytes("#Strings\0\0\0\0"));
            // These six bytes end the buffer, so the last string ends exactly at the end of the
            // data; offset 0 is the empty string and offset 1 "Type".
            writer.Write(Encoding.ASCII.GetBytes("\0Type\0"));

            StringsHeap heap = new StringsHeap(new MetaData(stream.ToArray()));
            Assert.Equal("", heap.Strings[0]);
            Assert.Equal("Type", heap.Strings[1]);
        }

        [Fact]
        public void FromStreamGivesTheStreamBytesOnly()
        {
            // The result must be exactly the three bytes in the stream.
            Assert.Equal(new byte[] { 1, 2, 3 }, Bytes.FromStream(new MemoryStream(new byte[] { 1, 2, 3 })));
        }

        [Fact]
        public void NonManagedFilesAreRefused()
        {
            // GetTempFileName creates an empty file; each case below overwrites it and finally
            // deletes it.
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "not an image");
                Assert.Throws<ArgumentException>(() => new PEImage(path));
                File.WriteAllBytes(path, new byte[0]);
                Assert.Throws<ArgumentException>(() => new PEImage(path));

                // A native PE32+ image: every data directory but the CLI header (14) is set.
                byte[] image = new byte[0x400];
                // PE/COFF fields: DOS signature, e_lfanew 0x80 pointing at the PE signature, AMD64
                // machine, one section, a 0xF0-byte optional header, and the PE32+ magic at 0x98.
                Put(image, 0, 0x5A4D, 2);
                Put(image, 0x3C, 0x80, 4);
                Put(image, 0x80, 0x4550, 4);
                Put(image, 0x84, 0x8664, 2);
                Put(image, 0x86, 1, 2);
                Put(image, 0x94, 0xF0, 2);
                Put(image, 0x98, 0x20B, 2);
                // Every optional-header field after the magic up to NumberOfRvaAndSizes at offset
                // 108 gets the byte 0x11.
                for (int i = 0x9A; i < 0x98 + 108; i++)
                    image[i] = 0x11;
                Put(image, 0x98 + 108, 16, 4);
                // Directories start at 0x98 + 112 = 0x108, 8 bytes each: RVA 0x1000 in the low
                // half, size 8 in the high half; entry 14 stays zero.
                for (int i = 0; i < 16; i++)
                    if (i != 14)
                        Put(image, 0x108 + i * 8, 0x1000 | (8L << 32), 8);
                // The section header at 0x98 + 0xF0 = 0x188 maps RVA 0x1000 onto file offset
                // 0x200, inside the 0x400-byte file.
                Put(image, 0x188 + 8, 0x200, 4);
                Put(image, 0x188 + 12, 0x1000, 4);
                Put(image, 0x188 + 16, 0x200, 4);
                Put(image, 0x188 + 20, 0x200, 4);
                File.WriteAllBytes(path, image);

                // PEImage accepts this file; AssemblyFile refuses it, naming the CLI header in the
                // message.
                ArgumentException e = Assert.Throws<ArgumentException>(() => new AssemblyFile(new PEImage(path)));
                Assert.Contains("CLI header", e.Message);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AccessorContainersGiveVisibleAccessorsOnly()
        {
            CLIHeader cli;
            MetaDataScope scope = new MetaDataScope(ReadMetaData(new PEImage(TestsDll), out cli));
            // A metadata token keeps its table in the top byte; masking that off leaves the row
            // number the containers store.
            Func<MethodInfo, uint> rid = m => (uint)m.MetadataToken & 0x00FFFFFF;
            BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            PropertyInfo property = typeof(AccessorSample).GetProperty("Value", all);
            PropertyContainer properties = new PropertyContainer { Getter = rid(property.GetGetMethod(true)), Setter = rid(property.GetSetMethod(true)) };
            uint setter, getter;
            Assert.True(properties.GetAccessorsIfVisible(out setter, out getter, scope));
            Assert.Equal((uint)property.GetGetMethod(true).MetadataToken, getter);
            // The private protected setter is not visible, so it comes back as the MethodDef
            // table's token with row 0.
            Assert.Equal(0x06000000u, setter);

            EventInfo hidden = typeof(AccessorSample).GetEvent("Hidden", all);
            EventContainer events = new EventContainer { AddMethod = rid(hidden.GetAddMethod(true)), RemoveMethod = rid(hidden.GetRemoveMethod(true)) };
            uint add, remove, raise;
            // Both accessors of the event are private, so no visible accessor is reported.
            Assert.False(events.GetAccessorsIfVisible(out add, out remove, out raise, scope));
        }
    }
}
