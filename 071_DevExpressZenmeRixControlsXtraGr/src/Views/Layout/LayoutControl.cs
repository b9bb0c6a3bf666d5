/*
 * Declares the layout view's shared types. These are a parameterless delayed-operation delegate,
 * and option enums for view and print modes, card alignment and arrangement, sort and filter
 * button placement, field text alignment, focus style, layout difference kinds and the view's
 * interaction states. The layout view's event handler delegates sit in a nested events namespace.
 * None of the enums assign explicit values, so each runs from 0 in declaration order.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout {
	using System.Drawing.Text;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.Drawing.Printing;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.ComponentModel.Design;
	using DevExpress.ZenmeRix.Utils;
	using DevExpress.ZenmeRix.Utils.Drawing;
	using DevExpress.ZenmeRix.Utils.Paint;
	using DevExpress.ZenmeRix.Utils.Menu;
	using DevExpress.ZenmeRix.Utils.Design;
	using DevExpress.ZenmeRix.Utils.Serializing;
	using DevExpress.ZenmeRix.Utils.Serializing.Helpers;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Controls;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Drawing;
	using DevExpress.ZenmeRix.Controls.Data;
	using DevExpress.ZenmeRix.Controls.Data.ColumnInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.Events;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Repository;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Handlers;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing.Native;
	using DevExpress.XtraPrinting.Drawing;
	using DevExpress.XtraPrinting;
	using DevExpress.ZenmeRix.Controls.XtraGrid.GridInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.Painter;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Localization;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing.Localization;
	using DevExpress.Data.Details;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Scrolling;
	using DevExpress.ZenmeRix.Controls.XtraEditors.SearchControl;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Filter;
	using DevExpress.ZenmeRix.Controls.XtraGrid.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Design;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.Designer;

	#region Delegates
	/// <summary>
	/// Takes and returns nothing, so any state an operation needs must come from the delegate's
	/// target object or a captured closure.
	/// </summary>
	public delegate void DelayedOperation();
	#endregion

	#region enums
	/// <summary>
	/// The members take consecutive values 0 to 3 and the enum has no Flags attribute, so a
	/// variable of this type holds one option at a time.
	/// </summary>
	public enum LayoutViewPrintOptionsFlags {
		PrintFilterInfo,
		PrintCardCaption,
		PrintSelectedCardOnly,
		UsePrintStyles
	}
	/// <summary>
	/// SingleRecord = 0 is the default for an unset field. Carousel is the last member, at 5.
	/// </summary>
	public enum LayoutViewMode { SingleRecord, Row, Column, MultiRow, MultiColumn, Carousel }
	/// <summary>
	/// Near = 0 is the default for an unset field.
	/// </summary>
	public enum CardsAlignment { Near, Center, Far }
	/// <summary>
	/// Default = 0 precedes nine explicit positions, a 3x3 grid of top, middle and bottom by left,
	/// center and right. They are not listed row by row, so arithmetic on the values does not give
	/// grid coordinates.
	/// </summary>
	public enum SortFilterButtonLocation {
		Default,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		TopCenter,
		TopLeft,
		TopRight,
		BottomCenter,
		BottomLeft,
		BottomRight
	}
	public enum SortFilterButtonShowMode {
		Default,
		InFieldCaption,
		InFieldValue,
		Nowhere
	}
	/// <summary>
	/// Row through MultiColumn carry values 1 to 4 here and in LayoutViewMode, so a cast between
	/// the two enums maps them across. LayoutViewMode.SingleRecord (0) would become Default, and
	/// Carousel (5) has no member here.
	/// </summary>
	public enum LayoutViewPrintMode {
		Default,
		Row,
		Column,
		MultiRow,
		MultiColumn
	}
	/// <summary>
	/// AlignGlobal = 0 is the default for an unset field.
	/// </summary>
	public enum FieldTextAlignMode {
		AlignGlobal,
		AutoSize,
		CustomSize
	}
	public enum FocusRectStyle {
		Default,
		None
	}
	/// <summary>
	/// ShowWholeCards = 0 is the default for an unset field.
	/// </summary>
	public enum LayoutCardArrangeRule {
		ShowWholeCards,
		AllowPartialCards
	}
	public enum LayoutItemDifferenceType {
		SelectedTabIndex,
		GroupExpanded,
		ItemVisibility
	}
	/// <summary>
	/// Implicit values run 0 to 23, with Normal = 0 as the default. The six view-mode button states
	/// occupy 4 to 9 in the same order as LayoutViewMode.
	/// </summary>
	public enum LayoutViewState {
		Normal,
		Sizing,
		Editing,
		Scrolling,
		SingleCardModeButtonPressed,
		RowModeButtonPressed,
		ColumnModeButtonPressed,
		MultiRowModeButtonPressed,
		MultiColumnModeButtonPressed,
		CarouselModeButtonPressed,
		PanButtonPressed,
		CustomizeButtonPressed,
		FieldHotTracked,
		LayoutItemPressed,
		FieldPopupActionAreaVisible,
		FieldPopupActionSortPressed,
		FieldPopupActionFilterPressed,
		CardExpandButtonPressed,
		CloseZoomButtonPressed,
		FilterPanelCloseButtonPressed,
		FilterPanelActiveButtonPressed,
		FilterPanelTextPressed,
		FilterPanelMRUButtonPressed,
		FilterPanelCustomizeButtonPressed
	}
	#endregion
}
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.Events {
	/// <summary>
	/// Event handler delegates for the layout view. Each follows the (sender, typed args) pattern
	/// and lives in the Events namespace, apart from the enums.
	/// </summary>
	public delegate void LayoutViewVisibleRecordIndexChangedEventHandler(object sender, LayoutViewVisibleRecordIndexChangedEventArgs e);
	public delegate void LayoutViewCardStyleEventHandler(object sender, LayoutViewCardStyleEventArgs e);
	public delegate void LayoutViewFieldValueStyleEventHandler(object sender, LayoutViewFieldValueStyleEventArgs e);
	public delegate void LayoutViewFieldEditingValueStyleEventHandler(object sender, LayoutViewFieldEditingValueStyleEventArgs e);
	public delegate void LayoutViewFieldCaptionStyleEventHandler(object sender, LayoutViewFieldCaptionStyleEventArgs e);
	public delegate void LayoutViewCustomCardLayoutEventHandler(object sender, LayoutViewCustomCardLayoutEventArgs e);
	public delegate void LayoutViewCardCaptionImageEventHandler(object sender, LayoutViewCardCaptionImageEventArgs e);
	public delegate void LayoutViewFieldCaptionImageEventHandler(object sender, LayoutViewFieldCaptionImageEventArgs e);
	public delegate void LayoutViewCustomDrawCardCaptionEventHandler(object sender, LayoutViewCustomDrawCardCaptionEventArgs e);
	public delegate void LayoutViewCustomSeparatorStyleEventHandler(object sender, LayoutViewCustomSeparatorStyleEventArgs e);
	public delegate void LayoutViewCustomRowCellEditEventHandler(object sender, LayoutViewCustomRowCellEditEventArgs e);
}
