using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>A view's scroll position as saved: its first visible column and line.</summary>
	class SavedScrollPosition : ISavedScrollPosition {
		public double ViewportLeft { get; set; }
		public double ViewportTop { get; set; }
	}
}
