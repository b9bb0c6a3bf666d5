namespace Refactor_Resources {
	using DevExpress.CodeRush.StructuralParser;

	partial class ExtactXMLLiteralsToResourcePlugIn {
		/// <summary>
		/// The XML literal the element lies in (itself or its nearest ancestor): an XML literal
		/// expression, or an HTML/XML element; null outside one.
		/// </summary>
		private static LanguageElement GetActiveXMLExpresion(LanguageElement element) {
			for (LanguageElement current = element; current != null; current = current.Parent)
				if (current.ElementType == LanguageElementType.XmlLiteralExpression || current is HtmlElement)
					return current;
			return null;
		}
	}
}
