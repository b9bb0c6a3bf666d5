/*
 * Internal three-state answer for horizontal scrolling: yes, no or can be.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid {
	internal enum HScrollNeeding {
		Yes,
		No,
		CanBe
	}
}
