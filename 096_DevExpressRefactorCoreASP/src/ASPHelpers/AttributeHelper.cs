using System;

using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core.ASP.ASPHelpers {
	/// <summary>
	/// Finds the attributes of an HTML tag.
	/// </summary>
	public class AttributeHelper {
		/// <summary>
		/// The tag's first attribute of that name (in any case), or null.
		/// </summary>
		public static HtmlAttribute GetAttributeWithSpecificName(HtmlElement element, string name) {
			if (element == null || string.IsNullOrEmpty(name))
				return null;
			return element.Attributes[name];
		}
	}
}
