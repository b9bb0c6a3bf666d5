/*
 * Reads the value of an element's id attribute, giving an empty string when the element, the
 * attribute or its value is missing. It also gathers the non-empty ids of a set of elements into a
 * list, in order and keeping duplicates; a null input gives null rather than an empty list.
 */
using System.Collections.Generic;

using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core.ASP.ASPHelpers {
	public class IDHelper {
		public static string GetHtmlElementId(HtmlElement element) {
			if (element == null)
				return string.Empty;
			HtmlAttribute attribute = AttributeHelper.GetAttributeWithSpecificName(element, "id");
			if (attribute == null || string.IsNullOrEmpty(attribute.Value))
				return string.Empty;
			return attribute.Value;
		}

		public static List<string> GetAllElementIdInScope(NodeList scope) {
			if (scope == null)
				return null;
			List<string> ids = new List<string>();
			for (int i = 0; i < scope.Count; i++) {
				// Only the direct entries of the node list are examined: nested elements are not
				// visited, and non-HTML nodes are skipped.
				HtmlElement element = scope[i] as HtmlElement;
				if (element != null) {
					string temp = GetHtmlElementId(element);
					if (!string.IsNullOrEmpty(temp))
						ids.Add(temp);
				}
			}
			return ids;
		}

		public static List<string> GetAllElementIdInScope(List<HtmlElement> scope) {
			if (scope == null)
				return null;
			List<string> ids = new List<string>();
			foreach (HtmlElement element in scope) {
				string temp = GetHtmlElementId(element);
				if (!string.IsNullOrEmpty(temp))
					ids.Add(temp);
			}
			return ids;
		}
	}
}
