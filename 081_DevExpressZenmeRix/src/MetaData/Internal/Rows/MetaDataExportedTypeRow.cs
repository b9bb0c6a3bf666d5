/*
 * Loads an ExportedType row and resolves where the type lives. LoadData reads the flags, the
 * TypeDef id, the combined namespace and name, and the decoded Implementation token.
 * SetFileAndFullName then follows Implementation through any enclosing ExportedType rows. The
 * result is a nested-type full name and the first token in the chain that is not an ExportedType,
 * exposed through GetFullName and GetFile.
 */
using System;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
    internal class MetaDataExportedTypeRow : MetaDataTableRow, IMetaDataExportedTypeRow {
        #region Private fields
        string m_Name;
        uint m_Implementation;
        uint m_TypeDef;
        uint m_Flags;
        string _FullName;
        uint _File;
        #endregion
        public MetaDataExportedTypeRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer) {
        }

        internal override void LoadData() {
            ExportedTypeScheme _ExportedType = GetRowData(TableType.ExportedType) as ExportedTypeScheme;
            m_Flags = _ExportedType.Flags;
            m_TypeDef = _ExportedType.TypeDefId;
            uint typeNameIndex = _ExportedType.TypeNameIndex;
            string typeName = GetStringsHeapItem(typeNameIndex);
            uint typeNamespaceIndex = _ExportedType.TypeNamespaceIndex;
            string typeNamespace = GetStringsHeapItem(typeNamespaceIndex);
            m_Name = RowHelper.CombainName(typeNamespace, typeName);

            uint implementation = _ExportedType.Implementation;
            m_Implementation = MetaDataToken.TokenFromCodedToken(implementation, TableColumnType.iImplementation);
            // Needs m_Name and m_Implementation, so it must follow their assignment.
            SetFileAndFullName();
        }
        public uint GetFile() {
            return _File;
        }
        public string GetFullName() {
            return _FullName;
        }
        public void SetFileAndFullName() {
            string fullName = m_Name;
            uint next = m_Implementation;
            // Each step prepends the enclosing type's combined name and a '+'. An Inner row whose
            // Implementation points at an Outer row, which in turn points at a File, gives Outer's
            // name, '+', Inner's name, and that File token as _File.
            while(MetaDataToken.TypeFromToken(next) == MetaDataToken.mdtExportedType) {
                int implementationRid = (int)MetaDataToken.RidFromToken(next);
                ExportedTypeScheme implementation = GetRowData(TableType.ExportedType, implementationRid) as ExportedTypeScheme;
                uint implementationNext = implementation.Implementation;
                next = MetaDataToken.TokenFromCodedToken(implementationNext, TableColumnType.iImplementation);
                uint typeNameIndex = implementation.TypeNameIndex;
                string typeName = GetStringsHeapItem(typeNameIndex);
                uint typeNamespaceIndex = implementation.TypeNamespaceIndex;
                string typeNamespace = GetStringsHeapItem(typeNamespaceIndex);
                string name = RowHelper.CombainName(typeNamespace, typeName);
                fullName = name + "+" + fullName;
            }
            _FullName = fullName;
            // When Implementation is not an ExportedType token at all, the loop never runs,
            // fullName stays m_Name and _File equals m_Implementation.
            _File = next;
        }
        #region Public properties
        public string Name {
            get { return m_Name; }
        }
        public uint Implementation {
            get { return m_Implementation; }
        }
        public uint TypeDef {
            get { return m_TypeDef; }
        }
        public uint Flags {
            get { return m_Flags; }
        }
        #endregion
    }
}
