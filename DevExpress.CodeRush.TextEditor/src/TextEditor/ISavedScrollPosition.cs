namespace DevExpress.CodeRush.TextEditor {
	/// <summary>The scroll position of a view as saved (its first visible horizontal and vertical units).</summary>
	public interface ISavedScrollPosition {
		double ViewportLeft { get; set; }
		double ViewportTop { get; set; }
	}
}
