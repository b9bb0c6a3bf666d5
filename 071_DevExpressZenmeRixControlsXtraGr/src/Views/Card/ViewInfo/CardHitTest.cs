/*
 * Lists the card view regions a hit test can report. None (0) comes first, then cards, captions,
 * fields, buttons, filter panel parts, the view caption and master tab headers.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card.ViewInfo {
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;

	#region enum CardHitTest
	public enum CardHitTest {
		None,
		Card,
		CardCaption,
		CardExpandButton,
		Field,
		FieldCaption,
		FieldValue,
		Separator,
		CardUpButton,
		CardDownButton,
		CardCaptionErrorIcon,
		QuickCustomizeButton,
		CloseZoomButton,
		FilterPanel,
		FilterPanelCloseButton,
		FilterPanelActiveButton,
		FilterPanelText,
		FilterPanelMRUButton,
		FilterPanelCustomizeButton,
		ViewCaption,
		MasterTabPageHeader
	}
	#endregion
}
