/*
 * Tracks client rectangle calculation as undefined, in progress or done; Undefined is the default.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo {
	public enum ClientRectangleCalculationState {
		Undefined,
		Calculating,
		Calculated
	}
}
