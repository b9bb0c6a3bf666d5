namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElement
	{
		/// <summary>
		/// The text to delete when the element alone is cut out (a statement, a guard clause): its
		/// range, widened to its whole lines, line break included, where only white space stands
		/// before it on its first line and after it on its last, so no blank line stays. Without
		/// the document's text it is the element's range.
		/// </summary>
		public SourceRange GetCutRange()
		{
			SourceRange range = Range;
			IDocument document = Document;
			if (document == null || range.IsEmpty)
				return range;
			SourcePoint start = range.Start;
			SourcePoint end = range.End;
			if (document.GetText(start.Line, 1, start.Line, start.Offset).Trim().Length > 0)
				return range;
			SourceRange whole = document.Range;
			SourcePoint nextLine = end.Line < whole.End.Line ? new SourcePoint(end.Line + 1, 1) : whole.End;
			if (document.GetText(new SourceRange(end, nextLine)).Trim().Length > 0)
				return range;
			return new SourceRange(new SourcePoint(start.Line, 1), nextLine);
		}
	}
}
