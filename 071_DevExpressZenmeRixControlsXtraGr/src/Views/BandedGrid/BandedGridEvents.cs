/*
 * Declares the event handler delegates and the interaction-state enumeration for banded grid
 * views. Both delegates follow the (sender, typed args) event pattern with band-specific argument
 * types. The enum lists the states a banded view can be in, with the three band-only states
 * numbered apart from the rest.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.BandedGrid {
	using System.Windows.Forms;
	using DevExpress.ZenmeRix.Utils;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Controls;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Drawing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Handlers;
	using DevExpress.ZenmeRix.Controls.XtraGrid.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.Handler;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Printing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.BandedGrid.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.BandedGrid.Handler;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.BandedGrid.Drawing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Scrolling;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.GridInfo;

	public delegate void BandEventHandler(object sender, BandEventArgs e);
	public delegate void BandHeaderCustomDrawEventHandler(object sender, BandHeaderCustomDrawEventArgs e);

	#region Enums
	/// <summary>
	/// The members before BandSizing take implicit values counting up from 0 in declaration order,
	/// so reordering or inserting among them changes their numbers.
	/// </summary>
	public enum BandedGridState {
		Normal,
		ColumnSizing,
		Editing,
		ColumnDragging,
		ColumnDown,
		ColumnFilterDown,
		RowDetailSizing,
		FilterCloseButtonPressed,
		ColumnButtonDown,
		RowSizing,
		IncrementalSearch,
		Selection,
		FilterPanelActiveButtonPressed,
		FilterPanelTextPressed,
		FilterPanelMRUButtonPressed,
		FilterPanelCustomizeButtonPressed,
		CellSelection,
		Scrolling,
		Unknown,
		/// <summary>
		/// The explicit values 100 to 102 leave a gap after Unknown (18). States appended after
		/// Unknown, up to value 99, would not collide with the band states. Any code that stores or
		/// compares the numbers depends on these three staying fixed.
		/// </summary>
		BandSizing = 100,
		BandDragging = 101,
		BandDown = 102
	}
	#endregion
}
