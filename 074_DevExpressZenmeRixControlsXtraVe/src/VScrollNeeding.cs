/*
 * Internal three-state answer for vertical scrolling: yes, no or can be.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid {
	internal enum VScrollNeeding {
		Yes,
		No,
		CanBe
	}
}
