/*
 * Reads one AssemblyRef metadata row into plain fields when LoadData runs. The four version parts
 * become a Version, name and culture come from the strings heap, and the public key or token and
 * the hash come from the blob heap. The key blob is first normalised to an empty array, then
 * reduced to an eight-byte token with GetPublicKeyToken when flag bit 0x0001 is set, so
 * PublicKeyToken holds either a token or nothing. The properties only return what LoadData stored,
 * so they read null or zero before it runs.
 */
using System;
using System.Security.Cryptography;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
    internal class MetaDataAssemblyRefRow : MetaDataTableRow {
        #region Private fields
        string m_Name;
        Version m_Version;
        string m_Culture;
        byte[] m_PublicKeyToken;
        uint m_Flags;
        byte[] m_HashValue;
        #endregion
        public MetaDataAssemblyRefRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer) {
        }
        internal override void LoadData() {
            AssemblyRefScheme _AssemblyRefHeap = GetRowData(TableType.AssemblyRef) as AssemblyRefScheme;
            ushort majorVersion = _AssemblyRefHeap.MajorVersion;
            ushort minorVersion = _AssemblyRefHeap.MinorVersion;
            ushort buildNumber = _AssemblyRefHeap.BuildNumber;
            ushort revisionNumber= _AssemblyRefHeap.RevisionNumber;
            m_Flags = _AssemblyRefHeap.Flags;
            uint publicKeyOrToken = _AssemblyRefHeap.PublicKeyOrToken;
            m_PublicKeyToken = GetBlobHeapItem(publicKeyOrToken);
            // A missing blob and the one-byte blob {0} both become an empty array, so later code
            // can test Length alone and never sees null.
            if(m_PublicKeyToken == null || m_PublicKeyToken.Length == 1 && m_PublicKeyToken[0] == 0)
                m_PublicKeyToken = new byte[0];
            if((m_Flags & 0x0001) != 0 && m_PublicKeyToken.Length > 0)
                m_PublicKeyToken = GetPublicKeyToken(m_PublicKeyToken);
            uint nameIndex = _AssemblyRefHeap.NameIndex;
            m_Name = GetStringsHeapItem(nameIndex);
            uint cultureIndex = _AssemblyRefHeap.CultureIndex;
            m_Culture = GetStringsHeapItem(cultureIndex);
            uint hashValue = _AssemblyRefHeap.HashValue;
            m_HashValue = GetBlobHeapItem(hashValue); 
            m_Version = new Version((int)majorVersion, (int)minorVersion, (int)buildNumber, (int)revisionNumber);
        }
        /// <summary>
        /// Computes a strong-name token: the SHA-1 hash of the full key, then its last eight bytes
        /// in reverse order. With a 20-byte hash, token[0] is hash[19] and token[7] is hash[12].
        /// </summary>
        static byte[] GetPublicKeyToken(byte[] publicKey) {
            byte[] hash;
            using(SHA1 sha1 = SHA1.Create())
                hash = sha1.ComputeHash(publicKey);
            byte[] token = new byte[8];
            for(int i = 0; i < 8; i++)
                token[i] = hash[hash.Length - 1 - i];
            return token;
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
        public uint Flags {
            get { return m_Flags; }
        }
        public byte[] HashValue {
            get { return m_HashValue; }
        }
        #endregion
    }
}
