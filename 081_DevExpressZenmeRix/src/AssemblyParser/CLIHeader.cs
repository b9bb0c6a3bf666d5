/*
 * Reads the CLI runtime header of a PE image. The shared reader is moved to the location named by
 * data directory 14 of the optional header, and the fields are read in their on-disk order. Each
 * DataDirectory constructor reads the next 8 bytes from that same reader, so the order of the
 * statements in the constructor is the field layout and must not change.
 */
using System;

namespace DevExpress.ZenmeRix.AssemblyParser  {
    class CLIHeader : Header {
        UInt32 m_Cb;
        Int16 m_MajorRuntimeVersion;
        Int16 m_MinorRuntimeVersion;
        DataDirectory m_MetaData;
        UInt64 m_Flags;
        UInt32 m_EntryPoint;
        DataDirectory m_Resources;
        DataDirectory m_StrongNameSignature;
        DataDirectory m_CodeManagerTable;
        DataDirectory m_VTableFixups;
        DataDirectory m_ExportAddressTableJumps;
        DataDirectory m_ManagedNativeHeader;
        internal CLIHeader(PEImage peImage) : base (peImage)
        {
            // ResolveRVA turns the directory's RVA into a position, which is assigned through the
            // window-relative Position setter.
            peImage.Reader.Position = peImage.ResolveRVA(peImage.OptionalHeader.DataDirectories[14].VirtualAddress);
            m_Cb = ReadUInt32();
            m_MajorRuntimeVersion = ReadInt16();
            m_MinorRuntimeVersion = ReadInt16();
            m_MetaData = new DataDirectory(peImage);
            // The flags are read as 4 bytes and widened into the 64-bit field.
            m_Flags = ReadUInt32();        
            m_EntryPoint = ReadUInt32();
            m_Resources = new DataDirectory(peImage);
            m_StrongNameSignature = new DataDirectory(peImage);
            m_CodeManagerTable = new DataDirectory(peImage);
            m_VTableFixups = new DataDirectory(peImage);
            m_ExportAddressTableJumps = new DataDirectory(peImage);
            m_ManagedNativeHeader = new DataDirectory(peImage);
        }
        internal Int16 MajorRuntimeVersion {
            get {
                return m_MajorRuntimeVersion;
            }
        }
        internal Int16 MinorRuntimeVersion {
            get {
                return m_MinorRuntimeVersion;
            }
        }
        internal DataDirectory MetaData {
            get {
                return m_MetaData;
            }
        }
        internal DataDirectory Resources {
            get {
                return m_Resources;
            }
        }
    }
}
