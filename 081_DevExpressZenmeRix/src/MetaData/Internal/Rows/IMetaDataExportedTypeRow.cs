/*
 * Exposes an exported type row's file value and full name string.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	interface IMetaDataExportedTypeRow {
		uint GetFile();
		string GetFullName();
	}
}
