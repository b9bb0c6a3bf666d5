/*
 * Reads a ManifestResource row lazily instead of in LoadData, which does nothing. The first read
 * of Name, Implementation, Offset or Flags runs DemandLoad once. HashValue and Size go through
 * DemandLoadFileData, which fetches the resource's bytes or, for a resource in another file, that
 * File row's hash.
 */
using System;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
    internal class MetaDataManifestResourceRow : MetaDataTableRow {

        #region Private fields
        bool loaded;
        string m_Name;
        uint m_Implementation;
        uint m_Offset;
        uint m_Flags;
        byte[] m_HashValue;
        int m_Size;
        #endregion
        void DemandLoad() {
            if(loaded) return;
            ManifestResourceScheme _ManifestResourceHeap = GetRowData(TableType.ManifestResource) as ManifestResourceScheme;
            m_Offset = _ManifestResourceHeap.Offset;
            m_Flags = _ManifestResourceHeap.Flags;
            uint nameIndex = _ManifestResourceHeap.NameIndex;
            m_Name = GetStringsHeapItem(nameIndex);
            // Kept as the raw coded column value, not decoded into a token.
            m_Implementation = _ManifestResourceHeap.Implementation;
            loaded = true;
        }
        public MetaDataManifestResourceRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer) {
        }

        internal override void LoadData() {
            
        }
        internal void DemandLoadFileData() {
            // A non-null m_HashValue marks the data as loaded; when the File row cannot be found,
            // it stays null and the lookup repeats on each access.
            if(m_HashValue != null) return;
            ManifestResourceScheme _ManifestResourceHeap = GetRowData(TableType.ManifestResource) as ManifestResourceScheme;
            uint implementationToken;
            MetaDataFileRow file;
            // A non-zero Implementation means the resource lives in another file, so only that
            // File row's hash and its length are available.
            if(_ManifestResourceHeap.Implementation != 0) {
                implementationToken = MetaDataToken.TokenFromCodedToken(_ManifestResourceHeap.Implementation, TableColumnType.iImplementation);
                file = Scope.FindRowByToken(implementationToken) as MetaDataFileRow;
                if(file == null) return;
                m_HashValue = file.HashValue;
                m_Size = m_HashValue != null ? m_HashValue.Length : 0;
                return;
            }
            PEImage _PEImage = Scope.MetaData.PEImage;
            CLIHeader _PortableExecution = new CLIHeader(_PEImage);
            DataDirectory resources = _PortableExecution.Resources;
            // Embedded resources sit at Offset past the CLI resources directory. If that
            // directory's address resolves to file offset 0x2000 and Offset is 0x10, reading
            // starts at 0x2010 with a 4-byte length followed by that many bytes.
            int offsetResource = _PEImage.ResolveRVA(resources.VirtualAddress) + (int)_ManifestResourceHeap.Offset;
            _PEImage.Reader.SetPosition(offsetResource);
            m_Size = _PEImage.Reader.ReadInt32();
            m_HashValue = _PEImage.Reader.ReadBytes(m_Size);
        }
        #region Public properties
        public string Name {
            get { DemandLoad(); return m_Name; }
        }
        public uint Implementation {
            get { DemandLoad(); return m_Implementation; }
        }
        public uint Offset {
            get { DemandLoad(); return m_Offset; }
        }
        public uint Flags {
            get { DemandLoad(); return m_Flags; }
        }
        public byte[] HashValue {
            get { DemandLoadFileData(); return m_HashValue; }
        }
        public int Size {
            get { if(m_HashValue == null) DemandLoadFileData(); return m_Size; }
        }
        #endregion
    }
}
