/*
 * Checks the DOS and PE signatures of an image, then reads its file header, optional header and
 * section table in file order from one shared ByteReader. Its sections drive ResolveRVA, which
 * MetaData uses to turn the metadata RVA from the CLI header into a file offset.
 */
using System;
using System.Collections.ObjectModel;


namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class PEImage {

        #region Fields

        private ByteReader m_Reader;
        private FileHeader m_FileHeader;
        private OptionalHeader m_OptionalHeader;
        private ReadOnlyCollection<SectionHeader> m_Sections;
        
        #endregion

        #region Constructor

        internal PEImage(ByteReader reader) {
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            if (reader.ReadUInt16() != 0x5A4D) {
                throw new ArgumentException("Not a valid assembly. Could not find MS-DOS signature.", "stream");
            }
            // The 32-bit value at offset 60 gives the position of the PE signature, so the reader
            // jumps there next.
            reader.Position = 60;
            reader.Position = reader.ReadInt32();

            if (reader.ReadUInt32() != 0x4550) {
                throw new ArgumentException("Not a valid assembly. Could not find PE signature.", "stream");
            }

            // The reader must be stored before the headers are built, because they are handed this
            // image.
            this.m_Reader = reader;

            this.m_FileHeader = new FileHeader(this);
            this.m_OptionalHeader = new OptionalHeader(this);

            // Section headers are read directly after the optional header, one per
            // NumberOfSections.
            var sections = new SectionHeader[this.m_FileHeader.NumberOfSections];
            for (int i = 0; i < sections.Length; i++) {
                sections[i] = new SectionHeader(this);
            }
            this.m_Sections = new ReadOnlyCollection<SectionHeader>(sections);
        }
        
        #endregion
        

        #region Lower Level Members

        /// <summary>
        /// Finds the section whose virtual range holds the RVA and rebases it onto the raw data: a
        /// section at VA 0x2000 with size 0x1000 and raw pointer 0x400 maps 0x2050 to 0x450. An RVA
        /// outside every section is returned unchanged.
        /// </summary>
        internal int ResolveRVA(int virtualAddress) {
            foreach (var peSection in m_Sections) {
                if (peSection.VirtualAddress <= virtualAddress && virtualAddress < (peSection.VirtualAddress + peSection.VirtualSize)) {
                    return (peSection.PointerToRawData + (virtualAddress - peSection.VirtualAddress));
                }
            }

            return virtualAddress;
        }

        #endregion

        #region Properties

        internal bool Is32Bit {
            get { return this.m_FileHeader.Machine == Machine.i386; }
        }

        internal bool Is64Bit {
            get { return this.m_FileHeader.Machine == Machine.AMD64; }
        }

        internal ByteReader Reader {
            get { return this.m_Reader; }
        }

        internal FileHeader FileHeader {
            get { return this.m_FileHeader; }
        }

        internal OptionalHeader OptionalHeader {
            get { return this.m_OptionalHeader; }
        }

        internal ReadOnlyCollection<SectionHeader> Sections {
            get { return this.m_Sections; }
        }
        
        #endregion
    }
}
