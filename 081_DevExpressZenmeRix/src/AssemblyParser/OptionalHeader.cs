/*
 * Reads the PE optional header field by field from the image's reader, right after PEImage has
 * read the file header. Field widths follow PEImage.Is32Bit: the i386 layout has a BaseOfData
 * field and 32-bit image base and stack and heap sizes, while any other machine gets no BaseOfData
 * and 64-bit values. It ends by reading 16 data directory entries, of which MetaData checks index
 * 14 for the CLI header.
 */
using System;
using System.Collections.ObjectModel;


namespace DevExpress.ZenmeRix.AssemblyParser {
    internal sealed class OptionalHeader : Header {

        #region Private Fields

        private UInt16 m_Magic;
        private Byte m_MajorLinkerVersion;
        private Byte m_MinorLinkerVersion;
        private UInt32 m_SizeOfCode;
        private UInt32 m_SizeOfInitializedData;
        private UInt32 m_SizeOfUninitializedData;
        private UInt32 m_AddressOfEntryPoint;
        private UInt32 m_BaseOfCode;
        private UInt32 m_BaseOfData;
        private UInt64 m_ImageBase;
        private UInt32 m_SectionAlignment;
        private UInt32 m_FileAlignment;
        private UInt16 m_MajorOperatingSystemVersion;
        private UInt16 m_MinorOperatingSystemVersion;
        private UInt16 m_MajorImageVersion;
        private UInt16 m_MinorImageVersion;
        private UInt16 m_MajorSubsystemVersion;
        private UInt16 m_MinorSubsystemVersion;
        private UInt32 m_Win32VersionValue;
        private UInt32 m_SizeOfImage;
        private UInt32 m_SizeOfHeaders;
        private UInt32 m_CheckSum;
        private UInt16 m_Subsystem;
        private UInt16 m_DllCharacteristics;
        private UInt64 m_SizeOfStackReserve;
        private UInt64 m_SizeOfStackCommit;
        private UInt64 m_SizeOfHeapReserve;
        private UInt64 m_SizeOfHeapCommit;
        private UInt32 m_LoaderFlags;
        private UInt32 m_NumberOfRvaAndSizes;
        private ReadOnlyCollection<DataDirectory> m_DataDirectories;

        #endregion

        /// <summary>
        /// No position is set, so the reads must stay in this order and the reader must already
        /// stand at the start of the optional header.
        /// </summary>
        internal OptionalHeader(PEImage peImage)
            : base(peImage) {

            m_Magic = ReadUInt16();
            m_MajorLinkerVersion = ReadByte();
            m_MinorLinkerVersion = ReadByte();
            m_SizeOfCode = ReadUInt32();
            m_SizeOfInitializedData = ReadUInt32();
            m_SizeOfUninitializedData = ReadUInt32();
            m_AddressOfEntryPoint = ReadUInt32();
            m_BaseOfCode = ReadUInt32();

            // The layout choice comes from the file header's machine, not from m_Magic, so only
            // i386 images take the 32-bit branches.
            bool is32bit = this.PEImage.Is32Bit;
            if (is32bit) {
                m_BaseOfData = ReadUInt32();
            }
            else {
                // Nothing is read for BaseOfData outside the i386 layout.
                m_BaseOfData = 0;
            }

            // ImageBase is held as UInt64 either way, with 4 bytes read for i386 and 8 otherwise.
            if (is32bit) {
                m_ImageBase = ReadUInt32();
            }
            else {
                m_ImageBase = ReadUInt64();
            }

            m_SectionAlignment = ReadUInt32();
            m_FileAlignment = ReadUInt32();
            m_MajorOperatingSystemVersion = ReadUInt16();
            m_MinorOperatingSystemVersion = ReadUInt16();
            m_MajorImageVersion = ReadUInt16();
            m_MinorImageVersion = ReadUInt16();
            m_MajorSubsystemVersion = ReadUInt16();
            m_MinorSubsystemVersion = ReadUInt16();
            m_Win32VersionValue = ReadUInt32();
            m_SizeOfImage = ReadUInt32();
            m_SizeOfHeaders = ReadUInt32();
            m_CheckSum = ReadUInt32();
            m_Subsystem = ReadUInt16();
            m_DllCharacteristics = ReadUInt16();

            // Four sizes of 4 bytes each for i386 or 8 bytes each otherwise, a 16-byte versus
            // 32-byte difference in where the directories start.
            if (is32bit) {
                m_SizeOfStackReserve = ReadUInt32();
                m_SizeOfStackCommit = ReadUInt32();
                m_SizeOfHeapReserve = ReadUInt32();
                m_SizeOfHeapCommit = ReadUInt32();
            }
            else {
                m_SizeOfStackReserve = ReadUInt64();
                m_SizeOfStackCommit = ReadUInt64();
                m_SizeOfHeapReserve = ReadUInt64();
                m_SizeOfHeapCommit = ReadUInt64();
            }

            m_LoaderFlags = ReadUInt32();
            m_NumberOfRvaAndSizes = ReadUInt32();

            // Always 16 directories are read, whatever m_NumberOfRvaAndSizes holds; each is built
            // from peImage and reads its entry in turn.
            var dataDirectories = new DataDirectory[16];
            for (int i = 0; i < 16; i++) {
                dataDirectories[i] = new DataDirectory(peImage);
            }

            m_DataDirectories = new ReadOnlyCollection<DataDirectory>(dataDirectories);
        }

        internal ReadOnlyCollection<DataDirectory> DataDirectories {
            get { return m_DataDirectories; }
        }
    }
}
