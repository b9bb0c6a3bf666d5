namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Deleting and inserting text in a document, through its SetText.</summary>
	public static class DocumentEditing
	{
		public static SourceRange DeleteText(this IDocument document, SourceRange range)
		{
			return document.SetText(range, string.Empty);
		}
		public static SourceRange InsertText(this IDocument document, SourcePoint point, string text)
		{
			return document.SetText(new SourceRange(point, point), text);
		}
	}
}
