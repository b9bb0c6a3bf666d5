/*
 * Loads one ModuleRef metadata row: LoadData reads the row for this ID and resolves its name index
 * through the strings heap, and Name returns null until that call has run.
 */
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataModuleRefRow : MetaDataTableRow {
		string m_Name;
		public MetaDataModuleRefRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
			: base(table, id, scope, tableContainer) {
		}
		internal override void LoadData() {
			ModuleRefScheme moduleRef = GetRowData(TableType.ModuleRef) as ModuleRefScheme;
			uint nameIndex = moduleRef.NameIndex;
			m_Name = GetStringsHeapItem(nameIndex);
		}
		public string Name { get { return m_Name; } }
	}
}
