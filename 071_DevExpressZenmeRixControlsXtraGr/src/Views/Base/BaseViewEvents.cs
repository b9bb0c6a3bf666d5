/*
 * Declares the shared vocabulary of base views. The event handler delegates cover printing, row
 * validation, column data and sorting, custom drawing, focus changes, filtering and drag
 * operations. The enums cover row update results, cell drawing state, button and filter panel
 * display, scroll visibility, animation and synchronization. Each handler delegate takes a sender
 * and a typed argument object. Two of the enums are bit flags whose members combine with bitwise
 * OR.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	using System;
	using DevExpress.ZenmeRix.Utils;
	using System.Windows.Forms;
	using DevExpress.ZenmeRix.Utils.Serializing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Drawing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Filter;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Scrolling;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Controls;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Export;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Localization;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Handlers;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Printing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.Handler;
	using DevExpress.ZenmeRix.Controls.Data;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.GridInfo;

	/// <summary>
	/// Printing callbacks come in three steps: initialize, before a row and after a row. Only the
	/// before-row delegate gets a cancelable argument type.
	/// </summary>
	public delegate void PrintInitializeEventHandler(object sender, PrintInitializeEventArgs e);
	public delegate void BeforePrintRowEventHandler(object sender, CancelPrintRowEventArgs e);
	public delegate void AfterPrintRowEventHandler(object sender, PrintRowEventArgs e);

	public delegate void InvalidRowExceptionEventHandler(object sender, InvalidRowExceptionEventArgs e);
	public delegate void ValidateRowEventHandler(object sender, ValidateRowEventArgs e);
	public delegate void ColumnEventHandler(object sender, ColumnEventArgs e);
	public delegate void RowEventHandler(object sender, RowEventArgs e);
	public delegate void RowObjectEventHandler(object sender, RowObjectEventArgs e);
	public delegate void RowFilterEventHandler(object sender, RowFilterEventArgs e);
	public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);

	public delegate void CustomDrawEventHandler(object sender, CustomDrawEventArgs e);
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
	public delegate void CustomDrawObjectEventHandler(object sender, CustomDrawObjectEventArgs e);

	public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);
	public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

	public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);
	public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);
	public delegate void RowCellAlignmentEventHandler(object sender, RowCellAlignmentEventArgs e);

	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

	public delegate void RowAllowEventHandler(object sender, RowAllowEventArgs e);
	public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);
	public delegate void UnboundExpressionEditorEventHandler(object sender, UnboundExpressionEditorEventArgs e);
	public delegate void FilterControlEventHandler(object sender, FilterControlEventArgs e);
	public delegate void DragObjectStartEventHandler(object sender, DragObjectStartEventArgs e);
	public delegate void DragObjectOverEventHandler(object sender, DragObjectOverEventArgs e);
	public delegate void DragObjectDropEventHandler(object sender, DragObjectDropEventArgs e);
	#region enums
	public enum UpdateRowResult	{ Updated, Error, Canceled }

	/// <summary>
	/// A cell state is an OR of these bits. For example, a selected, focused cell in an odd row
	/// while the grid has focus is Selected|Focused|FocusedCell|Odd|GridFocused = 2+4+8+32+256 =
	/// 302.
	/// </summary>
	[Flags]
	public enum GridRowCellState {
		/// <summary>
		/// Dirty is zero, so (state &amp; Dirty) is always 0 and HasFlag(Dirty) is always true.
		/// Compare the whole value against it instead.
		/// </summary>
		Dirty = 0,
		Default = 1,
		Selected = 1 << 1,
		Focused = 1 << 2,
		FocusedCell = 1 << 3,
		Even = 1 << 4,
		Odd = 1 << 5,
		/// <summary>
		/// Values 64 and 128 are left unassigned. GridFocused jumps to 256.
		/// </summary>
		GridFocused = 1 << 8,
		/// <summary>
		/// A composite value. (state &amp; FocusedAndGridFocused) == FocusedAndGridFocused requires
		/// both bits, while a nonzero AND only shows that at least one of them (4 or 256) is set.
		/// </summary>
		FocusedAndGridFocused = Focused | GridFocused
	};
	/// <summary>
	/// ShowButtonModeEnum, ShowFilterPanelMode and GridAnimationType all start with Default = 0, so
	/// an unset field of any of them reads as Default.
	/// </summary>
	public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor };
	public enum ShowFilterPanelMode { Default, ShowAlways, Never };
	public enum ScrollVisibility { Never, Always, Auto }
	public enum GridAnimationType { Default, AnimateAllContent, AnimateFocusedItem, NeverAnimate }
	/// <summary>
	/// Full is Data|Visual = 3. A test such as (mode &amp; Data) != 0 is true for both Data and
	/// Full, and None = 0 fails every such test.
	/// </summary>
	[Flags]
	public enum SynchronizationMode { None = 0, Data = 1, Visual = 2, Full = Data | Visual }
	#endregion

	/// <summary>
	/// A callback that takes one int and returns nothing.
	/// </summary>
	public delegate void MethodIntInvoker(int value);
}
