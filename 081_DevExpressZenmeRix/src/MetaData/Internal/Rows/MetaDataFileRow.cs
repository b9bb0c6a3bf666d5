/*
 * Loads a File row: the flags, the file name from the strings heap, and the hash value blob, which
 * the properties return after LoadData runs.
 */
using System;
using System.IO;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
    internal class MetaDataFileRow : MetaDataTableRow {
        #region Private fields
        string m_Name;
        uint m_Flags;
        byte[] m_HashValue;
        #endregion
        public MetaDataFileRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer) {
        }

        internal override void LoadData() {
            FileScheme _File = GetRowData(TableType.File) as FileScheme;
            m_Flags = _File.Flags;
            uint nameIndex = _File.NameIndex;
            m_Name = GetStringsHeapItem(nameIndex);
            uint hashValue = _File.HashValue;
            // The blob is kept unchanged; MetaDataManifestResourceRow reads it as HashValue for
            // resources stored in another file.
            m_HashValue = GetBlobHeapItem(hashValue);
        }
        #region Public properties
        public string Name {
            get { return m_Name; }
        }
        public uint Flags {
            get { return m_Flags; }
        }
        public byte[] HashValue {
            get { return m_HashValue; }
        }
        #endregion
    }
}
