using System.Collections;

namespace DevExpress.CodeRush.StructuralParser {
	public partial class IElementCollection {
		/// <summary>The range of an element: a LanguageElement's range, or the first range of another element (a lite
		/// element that keeps no full range gives its name range).</summary>
		public static SourceRange GetRange(IElement element) {
			if (element == null)
				return SourceRange.Empty;
			LanguageElement languageElement = element as LanguageElement;
			if (languageElement != null)
				return languageElement.Range;
			return element.FirstRange.IsEmpty ? (SourceRange)element.FirstNameRange : (SourceRange)element.FirstRange;
		}
		/// <summary>The range from the earliest start to the latest end of the elements that have a range; empty when none has.</summary>
		public static SourceRange GetRange(IEnumerable elements) {
			SourceRange result = SourceRange.Empty;
			if (elements == null)
				return result;
			foreach (object item in elements) {
				SourceRange range = GetRange(item as IElement);
				if (range.IsEmpty)
					continue;
				if (result.IsEmpty)
					result = new SourceRange(range.Top, range.Bottom);
				else
					result = new SourceRange(range.Top < result.Top ? range.Top : result.Top, range.Bottom > result.Bottom ? range.Bottom : result.Bottom);
			}
			return result;
		}
	}
}
