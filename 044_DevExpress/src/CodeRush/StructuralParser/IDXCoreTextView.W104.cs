namespace DevExpress.CodeRush.StructuralParser
{
	public partial interface IDXCoreTextView
	{
		/// <summary>Selects from the anchor to the active point (the caret's end), scrolling it into sight when ensureVisible is set.</summary>
		void Select(int anchorLine, int anchorColumn, int activeLine, int activeColumn, bool ensureVisible);
	}
}
