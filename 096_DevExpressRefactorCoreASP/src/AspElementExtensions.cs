using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core.ASP {
	/// <summary>The id helpers of AspHelper, called on the element or the file they ask about.</summary>
	public static class AspElementExtensions {
		public static HtmlAttribute GetIDAttribute(this HtmlElement element) {
			return AspHelper.GetIDAttribute(element);
		}
		public static bool HasIDAttribute(this HtmlElement element) {
			return AspHelper.HasIDAttribute(element);
		}
		/// <summary>An id made from the name (the part after its prefix) that no element of the file carries yet.</summary>
		public static string GetUniqueID(this LanguageElement fileNode, string baseName) {
			return AspHelper.GetUniqueID(fileNode, baseName);
		}
	}
}
