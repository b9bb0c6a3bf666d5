namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElement
	{
		/// <summary>The text on the element's first line before it (its indent where the element starts the line); empty without the document's text.</summary>
		public string GetStartString()
		{
			IDocument document = Document;
			if (document == null || Range.IsEmpty)
				return string.Empty;
			return document.GetText(StartLine, 1, StartLine, StartOffset) ?? string.Empty;
		}

		/// <summary>
		/// The text to delete when the element is cut out with the comments written just before
		/// it (GetFullBlockRange): widened to its whole lines, line break included, where only
		/// white space stands before it on its first line and after it on its last, so no blank
		/// line stays. Without the document's text it is GetFullBlockRange itself.
		/// </summary>
		public SourceRange GetFullBlockCutRange()
		{
			return WidenToWholeLines(GetFullBlockRange());
		}

		/// <summary>The range widened to its whole lines, line break included, where only white space stands before and after it on them; else the range.</summary>
		SourceRange WidenToWholeLines(SourceRange range)
		{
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
