/*
 * Reads one 40-byte section table entry: an 8-byte name followed by sizes, addresses, relocation
 * and line-number data. PEImage constructs one per section in sequence, and ResolveRVA relies on
 * VirtualAddress, VirtualSize and PointerToRawData to map RVAs to file offsets.
 */
using System;
using DevExpress.ZenmeRix.Common;


namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class SectionHeader : Header {

        #region Private Fields

        private String m_Name;
        private Int32 m_VirtualSize;
        private Int32 m_VirtualAddress;
        private Int32 m_SizeOfRawData;
        private Int32 m_PointerToRawData;
        private UInt32 m_PointerToRelocations;
        private UInt32 m_PointerToLinenumbers;
        private UInt16 m_NumberOfRelocations;
        private UInt16 m_NumberOfLinenumbers;
        private UInt32 m_Characteristics;
        
        #endregion

        internal SectionHeader(PEImage peImage)
            : base(peImage) {

            // ReadBytes may return a list that is not an array, so exactly 8 bytes are then copied
            // into one for Bytes.ToString.
            var buffer = this.ReadBytes(8);
            var bytes = buffer as byte[];            
            if (bytes == null) {
                bytes = ArrayEx.Copy<byte>(buffer, 0, 8);
            }

            this.m_Name = Bytes.ToString(bytes);
            // No position is set; these reads must keep this order so the next section header
            // starts right after Characteristics.
            this.m_VirtualSize = this.ReadInt32();
            this.m_VirtualAddress = this.ReadInt32();
            this.m_SizeOfRawData = this.ReadInt32();
            this.m_PointerToRawData = this.ReadInt32();
            this.m_PointerToRelocations = this.ReadUInt32();
            this.m_PointerToLinenumbers = this.ReadUInt32();
            this.m_NumberOfRelocations = this.ReadUInt16();
            this.m_NumberOfLinenumbers = this.ReadUInt16();
            this.m_Characteristics = this.ReadUInt32();
        }

        internal Int32 VirtualSize {
            get { return this.m_VirtualSize; }
        }

        internal Int32 VirtualAddress {
            get { return this.m_VirtualAddress; }
        }

        internal Int32 SizeOfRawData {
            get { return this.m_SizeOfRawData; }
        }

        internal Int32 PointerToRawData {
            get { return this.m_PointerToRawData; }
        }
    }
}
