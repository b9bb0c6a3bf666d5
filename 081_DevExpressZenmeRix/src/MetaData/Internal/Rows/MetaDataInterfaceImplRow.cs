/*
 * Loads an InterfaceImpl row as two tokens: the implementing class and the implemented interface.
 */
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
    internal class MetaDataInterfaceImplRow : MetaDataTableRow {
        #region Private fields
        uint m_Class;
        uint m_Interface;
        #endregion
        public MetaDataInterfaceImplRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer) {
        }
        internal override void LoadData() {
            InterfaceImplScheme _InterfaceImpl = GetRowData(TableType.InterfaceImpl) as InterfaceImplScheme;
            uint classId = _InterfaceImpl.Class;
            // The Class column holds a plain TypeDef rid, so it is tagged with the TypeDef table
            // type; rid 5 becomes the TypeDef token with rid 5.
            m_Class = MetaDataToken.TokenFromRid(classId, MetaDataToken.mdtTypeDef);
            uint interfaceClass = _InterfaceImpl.Interface;
            // Interface is a TypeDefOrRef coded index and needs decoding to find its table.
            m_Interface = MetaDataToken.TokenFromCodedToken(interfaceClass, TableColumnType.iTypeDefOrRef);
        }
        #region Public properties
        public uint Class {
            get { return m_Class; }
        }
        public uint Interface {
            get { return m_Interface; }
        }
        #endregion
    }
}
