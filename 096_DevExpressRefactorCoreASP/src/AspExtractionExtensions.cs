using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core.ASP {
	/// <summary>AspHelper's extraction nodes as the MVC extractions call them, on the file or element.</summary>
	public static class AspExtractionExtensions {
		/// <summary>The markup nodes the selection covers under the element (AspHelper.GetExtractionNodes), cloned when clone is set.</summary>
		public static LanguageElementCollection GetExtractionNodes(this LanguageElement rootElement, TextViewSelection selection, bool clone) {
			return AspHelper.GetExtractionNodes(rootElement, selection, clone);
		}
	}
}
