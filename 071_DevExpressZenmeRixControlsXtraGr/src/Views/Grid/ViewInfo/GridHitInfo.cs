/*
 * Declares two grid view info enums: kinds of column info, including indicator and empty columns,
 * and scroll bar presence states starting from Unknown.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.ViewInfo {
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;

	#region enums
	public enum GridColumnInfoType {
		CaptionColumn,
		Column,
		Indicator,
		BehindColumn,
		EmptyColumn
	}
	public enum ScrollBarPresence { Unknown, Calculable, Hidden, Visible }
	#endregion
}
