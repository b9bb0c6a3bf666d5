/*
 * Two states; Disabled and Enabled alias Ignored and Selected.
 */
namespace DevExpress.CodeRush.Core {
	public enum ReplacementState {
		Ignored,
		Selected,
		Disabled = Ignored,
		Enabled = Selected
	}
}
