/*
 * Reports whether a row loads without its internal or private data.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	interface IVisibilityRow {
		bool LoadWithoutInternalData();
		bool LoadWithoutPrivateData();
	}
}
