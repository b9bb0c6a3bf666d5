/*
 * Loads the single Assembly manifest row and the lists that hang off it. LoadData runs five steps
 * in order: custom attributes from the table stream, then the row's own columns, then token arrays
 * for the File, ExportedType and ManifestResource tables. Version, name, culture and public key
 * come straight from the row and its heaps, and the public key token is derived from the key
 * through System.Reflection.AssemblyName. The three token arrays are not filtered by owner: each
 * holds one token per row of its whole table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
    internal class MetaDataAssemblyRow : MetaDataTableRow {
        #region Private fields
        string m_Name;
        Version m_Version;
        string m_Culture;
        byte[] m_PublicKeyToken;
        uint m_HashAlgorithm;
        byte[] m_PublicKey;
        uint m_Flags;
        uint[] m_Files;
        uint[] m_ExportedTypes;
        uint[] m_ManifestResources;
        IList<uint> m_CustomAttributes;
        #endregion
        public MetaDataAssemblyRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer) {
        }
        void LoadProperties() {
            AssemblyScheme _AssemblyHeap = GetRowData(TableType.Assembly) as AssemblyScheme;
            m_HashAlgorithm = _AssemblyHeap.HashAlgId;
            ushort majorVersion = _AssemblyHeap.MajorVersion;
            ushort minorVersion = _AssemblyHeap.MinorVersion;
            ushort buildNumber = _AssemblyHeap.BuildNumber;
            ushort revisionNumber = _AssemblyHeap.RevisionNumber;
            m_Flags = _AssemblyHeap.Flags;
            uint publicKey = _AssemblyHeap.PublicKey;
            m_PublicKey = GetBlobHeapItem(publicKey);
            // A missing blob or the lone byte {0} is stored as an empty key; SetPublicKeyToken
            // relies on this, because it reads m_PublicKey.Length without a null check.
            if(m_PublicKey == null || m_PublicKey.Length == 1 && m_PublicKey[0] == 0)
                m_PublicKey = new byte[0];
            uint nameIndex = _AssemblyHeap.NameIndex;
            m_Name = GetStringsHeapItem(nameIndex);
            uint cultureIndex = _AssemblyHeap.CultureIndex;
            m_Culture = GetStringsHeapItem(cultureIndex);
            m_Version = new Version((int)majorVersion, (int)minorVersion, (int)buildNumber, (int)revisionNumber);
            // Must run after m_PublicKey is set, because the token is computed from it.
            SetPublicKeyToken();
        }
        /// <summary>
        /// A non-empty key is handed to AssemblyName, which returns the hashed token; an empty key,
        /// or a null result, leaves the token as an empty array.
        /// </summary>
        void SetPublicKeyToken() {
            if(m_PublicKey.Length != 0) {
                AssemblyName name = new AssemblyName();
                name.SetPublicKey(m_PublicKey);
                m_PublicKeyToken = name.GetPublicKeyToken();
            }
            if(m_PublicKeyToken == null)
                m_PublicKeyToken = new byte[0];
        }
        void LoadExportedTypes() {
            m_ExportedTypes = GetAssemblyElements(TableType.ExportedType, MetaDataToken.mdtExportedType);
        }
        void LoadFiles() {
            m_Files = GetAssemblyElements(TableType.File, MetaDataToken.mdtFile);
        }
        uint[] GetAssemblyElements(TableType type, uint mdt) {
            int count = GetTableCount(type);
            return GetAssemblyElements(count, mdt);
        }
        /// <summary>
        /// A table absent from the container counts as zero rows, which yields an empty token array
        /// instead of failing.
        /// </summary>
        int GetTableCount(TableType type) {
            TableSchemeList list = _TableContainer.GetTable(type);
            if(list == null)
                return 0;
            return list.Count;
        }
        /// <summary>
        /// Row ids in metadata tables start at 1, so index i maps to rid i+1; for count 3 and the
        /// File table type, the result is the File tokens for rids 1, 2 and 3.
        /// </summary>
        uint[] GetAssemblyElements(int count, uint mdt) {
            uint[] rids = new uint[count];
            for(int i = 0; i < count; i++) {
                uint refId = (uint)(i + 1);
                rids[i] = MetaDataToken.TokenFromRid(refId, mdt);
            }
            return rids;
        }
        void LoadManifestResources() {
            m_ManifestResources = GetAssemblyElements(TableType.ManifestResource, MetaDataToken.mdtManifestResource);
        }
        void LoadCustomAttributes() {
            TableStream tableStream = Scope.MetaData.TableStream;
            // The row's ID is passed as the owner rid, and the list returned here is what
            // CustomAttributes exposes after RowHelper.CustomAttributesRidsConvert has been
            // applied to it.
            m_CustomAttributes = tableStream.GetAssemblyCustomAttributes((uint)ID);
            RowHelper.CustomAttributesRidsConvert(m_CustomAttributes);
        }
        internal override void LoadData() {
            LoadCustomAttributes();
            LoadProperties();
            LoadFiles();
            LoadExportedTypes();
            LoadManifestResources();
        }

        #region Public properties
        public string Name {
            get { return m_Name; }
        }
        public Version Version {
            get { return m_Version; }
        }
        public string Culture {
            get { return m_Culture; }
        }
        public byte[] PublicKeyToken {
            get { return m_PublicKeyToken; }
        }
        public uint HashAlgorithm {
            get { return m_HashAlgorithm; }
        }
        public byte[] PublicKey {
            get { return m_PublicKey; }
        }
        public uint Flags {
            get { return m_Flags; }
        }
        public uint[] Files {
            get { return m_Files; }
        }
        public uint[] ExportedTypes {
            get { return m_ExportedTypes; }
        }
        public uint[] ManifestResources {
            get { return m_ManifestResources; }
        }
        public IList<uint> CustomAttributes {
            get { return m_CustomAttributes; }
        }
        #endregion
    }
}
