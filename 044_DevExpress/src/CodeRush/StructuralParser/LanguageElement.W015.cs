using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElement
	{
		/// <summary>The names of the namespaces, types and members that hold the element, outermost first, joined by dots (N.C.F for a local of F).</summary>
		public string ParentPath
		{
			get
			{
				List<string> names = new List<string>();
				for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
					if (parent is Namespace || parent is TypeDeclaration || parent is Member)
						names.Insert(0, parent.Name);
				return string.Join(".", names);
			}
		}
		/// <summary>The class the element stands in (the nearest enclosing class), or null.</summary>
		public Class GetDeclaringType()
		{
			return GetAncestor<Class>();
		}
		/// <summary>
		/// The text to delete when the element is cut out with what the flags ask for
		/// (GetFullBlockRange), widened to its whole lines as GetFullBlockCutRange() does, and over
		/// the blank lines before (LeadingBlankLines) or after it (TrailingBlankLines).
		/// </summary>
		public SourceRange GetFullBlockCutRange(BlockElements blocks)
		{
			SourceRange range = WidenToWholeLines(GetFullBlockRange(blocks));
			IDocument document = Document;
			if (document == null || range.IsEmpty)
				return range;
			SourcePoint start = range.Start;
			SourcePoint end = range.End;
			int lastLine = document.Range.End.Line;
			if ((blocks & BlockElements.LeadingBlankLines) != 0 && start.Offset == 1)
				while (start.Line > 1 && document.GetText(start.Line - 1).Trim().Length == 0)
					start = new SourcePoint(start.Line - 1, 1);
			if ((blocks & BlockElements.TrailingBlankLines) != 0 && end.Offset == 1)
				while (end.Line < lastLine && document.GetText(end.Line).Trim().Length == 0)
					end = new SourcePoint(end.Line + 1, 1);
			return new SourceRange(start, end);
		}
	}
}
