/*
 * Loads one StandAloneSig metadata row: LoadData resolves the row's signature index through the
 * blob heap and exposes those bytes unparsed as Blob.
 */
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataSignatureRow : MetaDataTableRow {
		byte[] _Blob;
		public MetaDataSignatureRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
			: base(table, id, scope, tableContainer) {
		}
		internal override void LoadData() {
			StandAloneSigScheme sign = GetRowData(TableType.StandAloneSig) as StandAloneSigScheme;
			_Blob = GetBlobHeapItem(sign.Signature);
		}
		public byte[] Blob { get { return _Blob; } }
	}
}
