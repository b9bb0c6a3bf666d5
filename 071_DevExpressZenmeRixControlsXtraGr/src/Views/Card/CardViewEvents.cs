/*
 * Declares the card view's event handler delegates for custom drawing of card captions, caption
 * images and field heights. It also declares enums for a card view's interaction state and for how
 * much of a card is visible. Each delegate follows the (sender, typed args) pattern.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card {
	using System.Windows.Forms;
	using DevExpress.ZenmeRix.Utils;
	using DevExpress.ZenmeRix.Utils.Design;
	using DevExpress.ZenmeRix.Utils.Paint;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Controls;
	using DevExpress.ZenmeRix.Controls.XtraGrid.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Filter;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing.Native;
	using DevExpress.XtraPrinting;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Printing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.GridInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.Events;

	public delegate void CardCaptionCustomDrawEventHandler(object sender, CardCaptionCustomDrawEventArgs e);
	public delegate void CardCaptionImageEventHandler(object sender, CardCaptionImageEventArgs e);
	public delegate void FieldHeightEventHandler(object sender, FieldHeightEventArgs e);

	#region enums
	/// <summary>
	/// Members take implicit values from Normal = 0 in declaration order, so any stored or compared
	/// numeric state depends on this order.
	/// </summary>
	public enum CardState {
		Normal,
		Sizing,
		Editing,
		CardUpButtonPressed,
		CardDownButtonPressed,
		CardExpandButtonPressed,
		QuickCustomizeButtonPressed,
		CloseZoomButtonPressed,
		FilterPanelCloseButtonPressed,
		FilterPanelActiveButtonPressed,
		Scrolling,
		FilterPanelTextPressed,
		FilterPanelMRUButtonPressed,
		FilterPanelCustomizeButtonPressed
	}
	/// <summary>
	/// Values run 0 to 2 with Partially last. The numeric order is therefore not an order of how
	/// much of a card shows.
	/// </summary>
	public enum CardVisibleState { Hidden, Visible, Partially }
	#endregion
}
