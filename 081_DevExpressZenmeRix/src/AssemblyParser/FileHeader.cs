/*
 * Reads the COFF file header from the current reader position: seven fields, 20 bytes in all, read
 * in layout order through the shared reader, of which only the machine type and the section count
 * are exposed.
 */
using System;

namespace DevExpress.ZenmeRix.AssemblyParser  {
    sealed class FileHeader : Header  {
        Machine m_Machine;
        UInt16 m_NumberOfSections;
        UInt32 m_TimeDateStamp;
        UInt32 m_PointerToSymbolTable;
        UInt32 m_NumberOfSymbols;
        UInt16 m_SizeOfOptionalHeader;
        UInt16 m_Characteristics;
        internal FileHeader(PEImage peImage) : base (peImage)
        {
            // The raw 16-bit value is cast to Machine without checking that it matches a named
            // member.
            m_Machine = (Machine)ReadUInt16();
            m_NumberOfSections = ReadUInt16();
            m_TimeDateStamp = ReadUInt32();
            m_PointerToSymbolTable = ReadUInt32();
            m_NumberOfSymbols = ReadUInt32();
            m_SizeOfOptionalHeader = ReadUInt16();
            m_Characteristics = ReadUInt16();
        }
        internal Machine Machine {
            get
            {
                return m_Machine;
            }
        }
        internal Int32 NumberOfSections {
            get
            {
                return m_NumberOfSections;
            }
        }
    }
}
