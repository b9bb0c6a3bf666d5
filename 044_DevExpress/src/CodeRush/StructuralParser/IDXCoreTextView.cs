namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An editor view of a document, as the parser sees it.</summary>
	public partial interface IDXCoreTextView
	{
		SourceRange GetSelectionRange();
	}

	/// <summary>A range of a document that the editor can collapse to one line and expand again.</summary>
	public interface ICollapsibleRegion
	{
		void Collapse();
		void Expand();
		bool Collapsed { get; }
		bool Expanded { get; }
		bool IsValid { get; }
		SourceRange Range { get; }
	}
}
