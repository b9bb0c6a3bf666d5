namespace DevExpress.CodeRush.TextEditor {
	/// <summary>The editor options of one view.</summary>
	public interface ITextViewOptions {
		bool HighlightCurrentLine { get; set; }
	}
}
