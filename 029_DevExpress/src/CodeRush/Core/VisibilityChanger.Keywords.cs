using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public partial class VisibilityChanger {
		/// <summary>
		/// Writes the active language's keyword for the new visibility in the element's document:
		/// over the visibility keyword(s) written for it, or, where none is written, before the
		/// element, after its attribute sections.
		/// </summary>
		void ChangeVisibilityKeyword(AccessSpecifiedElement element, MemberVisibility newVisibility) {
			string keyword;
			if (!CodeRush.Language.GetVisibility(newVisibility, out keyword) || string.IsNullOrEmpty(keyword))
				return;
			TextDocument document = SearcherHelper.GetTextDocument(element.FileNode);
			if (document == null)
				return;
			SourceRange range = element.VisibilityRange;
			if (!range.IsEmpty) {
				document.Replace(range, keyword, "Change Visibility");
				return;
			}
			SourcePoint start = element.Range.Start;
			foreach (LanguageElement section in element.AttributeSections)
				if (section.Range.End > start)
					start = section.Range.End;
			string text = start == element.Range.Start ? keyword + " " : " " + keyword;
			document.Replace(new SourceRange(start, start), text, "Change Visibility");
		}
	}
}
