/*
 * Loads one type-specification row. LoadData reads the row's signature index and fetches the
 * matching blob-heap bytes, which Blob then returns. Blob stays null until LoadData runs.
 */
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataTypeSpecRow : MetaDataTableRow {
		byte[] m_Blob;

		public MetaDataTypeSpecRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer) : base(table, id, scope, tableContainer) {
		}

		internal override void LoadData() {
			TypeSpecScheme scheme = GetRowData(27) as TypeSpecScheme;
			uint signature = scheme.Signature;
			m_Blob = GetBlobHeapItem(signature);
		}

		/// <summary>
		/// Returns the stored array itself, so every caller shares the same instance.
		/// </summary>
		public byte[] Blob {
			get { return m_Blob; }
		}
	}
}
