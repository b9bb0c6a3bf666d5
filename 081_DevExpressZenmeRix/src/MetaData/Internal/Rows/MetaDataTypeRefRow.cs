/*
 * Loads one type-reference row. LoadData reads the row's scheme, turns its coded resolution scope
 * into a token, and joins the namespace and name taken from the strings heap. Name and
 * ResolutionScope return only what LoadData stored, so they stay null and zero until it has run.
 */
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataTypeRefRow : MetaDataTableRow {

		string m_Name;
		uint m_ResolutionScope;

		public MetaDataTypeRefRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer) : base(table, id, scope, tableContainer) {
		}

		internal override void LoadData() {
			TypeRefScheme scheme = GetRowData(1) as TypeRefScheme;
			uint resolutionScope = scheme.ResolutionScope;
			// The field keeps the expanded token, not the raw coded value read from the row.
			m_ResolutionScope = MetaDataToken.TokenFromCodedToken(resolutionScope, 68);
			uint typeNameIndex = scheme.TypeNameIndex;
			string typeName = GetStringsHeapItem(typeNameIndex);
			uint typeNamespaceIndex = scheme.TypeNamespaceIndex;
			string typeNamespace = GetStringsHeapItem(typeNamespaceIndex);
			m_Name = RowHelper.CombainName(typeNamespace, typeName);
		}

		public string Name {
			get { return m_Name; }
		}

		public uint ResolutionScope {
			get { return m_ResolutionScope; }
		}
	}
}
