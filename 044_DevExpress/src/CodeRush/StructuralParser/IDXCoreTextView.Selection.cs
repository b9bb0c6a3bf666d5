namespace DevExpress.CodeRush.StructuralParser
{
	public partial interface IDXCoreTextView
	{
		/// <summary>Scrolls the view so the span from the start line and offset to the end line and offset is in sight.</summary>
		void EnsureSpanIsVisible(int startLine, int startOffset, int endLine, int endOffset);
		/// <summary>Selects the range (an empty range puts the caret at its start).</summary>
		void Select(SourceRange range);

		/// <summary>Selects from the anchor to the active point (the caret's end), scrolling it into sight when ensureVisible is set.</summary>
		void Select(int anchorLine, int anchorColumn, int activeLine, int activeColumn, bool ensureVisible);
	}
}
