/*
 * Loads a MethodSpec row: the generic method it instantiates, decoded from a MethodDefOrRef coded
 * index, and the raw instantiation signature blob.
 */
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
    internal class MetaDataMethodSpecRow : MetaDataTableRow {
        #region Private fields
        uint m_Method;
        byte[] m_Blob;
        #endregion
        public MetaDataMethodSpecRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer) {
        }
        internal override void LoadData() {
            MethodSpecScheme _MethodSpecScheme = GetRowData(TableType.MethodSpec) as MethodSpecScheme;
            m_Method = MetaDataToken.TokenFromCodedToken(_MethodSpecScheme.Method, TableColumnType.iMethodDefOrRef);
            // The instantiation blob is stored unparsed; reading the type arguments from it is
            // left to callers of Blob.
            m_Blob = GetBlobHeapItem(_MethodSpecScheme.Instantiation);
        }

        #region Public properties
        public uint Method {
            get { return m_Method; }
        }
        public byte[] Blob {
            get { return m_Blob; }
        }
        #endregion
    }
}
