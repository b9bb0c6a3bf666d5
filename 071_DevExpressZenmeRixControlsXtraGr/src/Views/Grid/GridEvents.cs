/*
 * Declares the grid view's event handler delegates, its option enums and two interfaces. The
 * delegates cover row and cell styling, custom drawing of headers, footers and indicators, and
 * filter popups and dialogs. They also cover master-detail queries, clicks, preview text, cell
 * merging, row heights, new rows, menus and custom editors, each taking a sender and a typed
 * argument object. The enums hold display and behavior settings. The interfaces describe a
 * design-time drag source and a look-up popup.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid {
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DevExpress.ZenmeRix.Utils;
	using DevExpress.ZenmeRix.Utils.Serializing;
	using DevExpress.ZenmeRix.Utils.Drawing;
	using DevExpress.ZenmeRix.Utils.Paint;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Callouts;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Controls;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Drawing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Filter;
	using DevExpress.ZenmeRix.Controls.XtraGrid.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Scrolling;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Nodes;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Handlers;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Repository;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.GridInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Design;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.Handler;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Printing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card.ViewInfo;

	public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);
	public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

	public delegate void ColumnHeaderCustomDrawEventHandler(object sender, ColumnHeaderCustomDrawEventArgs e);
	public delegate void FooterCellCustomDrawEventHandler(object sender, FooterCellCustomDrawEventArgs e);
	public delegate void RowIndicatorCustomDrawEventHandler(object sender, RowIndicatorCustomDrawEventArgs e);

	public delegate void CustomFilterDialogEventHandler(object sender, CustomFilterDialogEventArgs e);
	public delegate void FilterPopupDateEventHandler(object sender, FilterPopupDateEventArgs e);
	public delegate void FilterPopupCheckedListBoxEventHandler(object sender, FilterPopupCheckedListBoxEventArgs e);
	public delegate void FilterPopupListBoxEventHandler(object sender, FilterPopupListBoxEventArgs e);

	/// <summary>
	/// The master row delegates pair with argument types that carry one query each: whether a row
	/// can expand, how many relations it has, their names, the default view, the child list, and
	/// whether it is empty.
	/// </summary>
	public delegate void DataMasterRowEventHandler(object sender, DataMasterRowEventArgs e);
	public delegate void CustomMasterRowEventHandler(object sender, CustomMasterRowEventArgs e);
	public delegate void MasterRowCanExpandEventHandler(object sender, MasterRowCanExpandEventArgs e);
	public delegate void MasterRowGetRelationCountEventHandler(object sender, MasterRowGetRelationCountEventArgs e);
	public delegate void MasterRowGetRelationNameEventHandler(object sender, MasterRowGetRelationNameEventArgs e);
	public delegate void MasterRowGetLevelDefaultViewEventHandler(object sender, MasterRowGetLevelDefaultViewEventArgs e);
	public delegate void MasterRowGetChildListEventHandler(object sender, MasterRowGetChildListEventArgs e);
	public delegate void MasterRowEmptyEventHandler(object sender, MasterRowEmptyEventArgs e);

	public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);
	public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);
	public delegate void CalcPreviewTextEventHandler(object sender, CalcPreviewTextEventArgs e);
	public delegate void CellMergeEventHandler(object sender, CellMergeEventArgs e);

	public delegate void GroupLevelStyleEventHandler(object sender, GroupLevelStyleEventArgs e);
	public delegate void RowHeightEventHandler(object sender, RowHeightEventArgs e);
	public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);
	public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);
	/// <summary>
	/// Marked obsolete and hidden from IntelliSense. Code that uses it compiles with a warning
	/// naming PopupMenuShowingEventHandler as the replacement.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never), Obsolete("You should use the 'PopupMenuShowingEventHandler' instead")]
	public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);
	public delegate void GridMenuItemClickEventHandler(object sender, GridMenuItemClickEventArgs e);
	public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

	#region enums
	/// <summary>
	/// Both live scroll options together give LiveVertScroll|LiveHorzScroll = 3. None = 0 clears
	/// both.
	/// </summary>
	[Flags]
	public enum ScrollStyleFlags { None = 0, LiveVertScroll = 1, LiveHorzScroll = 2 }
	/// <summary>
	/// Default = 0, so an unset field of this type reads as Default.
	/// </summary>
	public enum DetailExpandButtonMode { Default, AlwaysEnabled, CheckDefaultDetail, CheckAllDetails }
	/// <summary>
	/// Hidden = 0 is what an unset field of this type reads as.
	/// </summary>
	public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }
	public enum DrawFocusRectStyle { None, RowFocus, CellFocus }
	/// <summary>
	/// None = 0 is the default for an unset field of this type.
	/// </summary>
	public enum NewItemRowPosition { None, Top, Bottom }
	public enum GroupDrawMode { Default, Standard, Office2003 }
	public enum RowVisibleState { Hidden, Visible, Partially }
	/// <summary>
	/// RowSelect = 0 is the default for an unset field.
	/// </summary>
	public enum GridMultiSelectMode { RowSelect, CellSelect }
	/// <summary>
	/// User = 0 comes first, so an unset menu type reads as User.
	/// </summary>
	public enum GridMenuType { User, Summary, Column, Group, Row }
	#endregion

	#region Interfaces
	/// <summary>
	/// Design-time contract. DoDragDrop returns the Windows Forms DragDropEffects value for the
	/// drag of the given object.
	/// </summary>
	public interface IGridDesignTime {
		bool Enabled { get; }
		DragDropEffects DoDragDrop(object obj);
	}
	/// <summary>
	/// Look-up popup contract. Show receives the edit value as object, so value types arrive boxed
	/// and a null edit value can reach the implementer.
	/// </summary>
	public interface IGridLookUp {
		void Setup();
		void SetDisplayFilter(string text);
		void Show(object editValue, string filterText);
	}
	#endregion
}
