namespace DevExpress.CodeRush.Core {

	/// <summary>
	/// Specifies the reason of the change of selection in the active text view.
	/// </summary>
	public enum SelectionChangedReason {
    /// <summary>
    /// Unknown is zero, so it is the default reason.
    /// </summary>
    Unknown = 0x0,
		MouseClick = 0x1,
		TextChange = 0x2,
    KeyboardNavigation = 0x3,
		Mouse = MouseClick,
		// The selection changed with text put in (015's doc comment painter).
		Insert = TextChange,
	}
}
