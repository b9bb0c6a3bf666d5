/*
 * Reads one PE data directory entry, a 4-byte RVA followed by a 4-byte size, from the current
 * position of the image's shared reader, advancing it by 8 bytes.
 */
using System;

namespace DevExpress.ZenmeRix.AssemblyParser  {
    sealed class DataDirectory : Header {
        Int32 m_VirtualAddress;     // RVA
        Int32 m_Size;               // size, in bytes
        internal DataDirectory(PEImage peImage) : base(peImage)
        {
            m_VirtualAddress = ReadInt32();
            m_Size = ReadInt32();
        }
        internal Int32 VirtualAddress {
            get
            {
                return m_VirtualAddress;
            }
        }
        internal Int32 Size {
            get
            {
                return m_Size;
            }
        }
    }
}
