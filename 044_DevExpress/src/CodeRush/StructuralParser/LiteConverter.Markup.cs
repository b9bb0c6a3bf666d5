/*
 * Converts parsed markup and expression nodes into lightweight Lite counterparts. Each public
 * Convert overload returns null for null input, otherwise creates a new Lite object and copies
 * location and the fake flag. Container nodes recurse into their children through
 * ConvertElementNodes. Convert(XmlNode) dispatches on the node's ElementType to the matching typed
 * overload. The HTML-derived kinds (directives, script and style blocks, plain elements) share
 * ConvertHtmlElement for name, attributes, location, fake flag and children, then add their own
 * fields.
 */
using System;
using DevExpress.CodeRush.Common;
namespace DevExpress.CodeRush.StructuralParser {
	public partial class LiteConverter {

		/// <summary>
		/// Child expressions are converted as a batch and appended in their original order;
		/// location and the fake flag are copied after the children are added.
		/// </summary>
		public IComplexExpression Convert(ComplexExpression expression) {
			if (expression == null)
				return null;
			LiteComplexExpression result = new LiteComplexExpression();
			LiteExpression[] expressions = ConvertExpressions(expression.Expressions);
			// A null or empty converted array leaves the result with no child expressions, and no
			// error is raised.
			if (expressions != null && expressions.Length > 0) {
				for (int i = 0; i < expressions.Length; i++)
					result.AddExpression(expressions[i]);
			}
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}

		public IXmlExpression Convert(XmlExpression expression) {
			if (expression == null)
				return null;
			LiteXmlExpression result = new LiteXmlExpression();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ConvertElementNodes(result, expression, expression.Nodes);
			return result;
		}

		#region Xml Nodes 

		/// <summary>
		/// Dispatch uses ElementType rather than the runtime class, so each case casts with "as" to
		/// the overload for that kind; comments and any unlisted kind convert to null.
		/// </summary>
		public IXmlNode Convert(XmlNode xmlNode) {
			if (xmlNode == null)
				return null;
			switch (xmlNode.ElementType) {
				case LanguageElementType.XMLNode:
					return Convert(xmlNode as BaseXmlNode) as LiteXmlNode;
				// Custom ASP controls share the plain HTML element overload and therefore come
				// back as an ordinary LiteHtmlElement.
				case LanguageElementType.HtmlElement:
				case LanguageElementType.AspCustomControl:
					return Convert(xmlNode as HtmlElement);
				case LanguageElementType.AspCodeEmbedding:
					return Convert(xmlNode as AspCodeEmbedding);
				case LanguageElementType.HtmlAttribute:
					return Convert(xmlNode as HtmlAttribute);
				case LanguageElementType.HtmlScriptDefinition:
					return Convert(xmlNode as HtmlScriptDefinition);
				case LanguageElementType.AspDirective:
					return Convert(xmlNode as AspDirective);
				case LanguageElementType.HtmlStyleDefinition:
					return Convert(xmlNode as HtmlStyleDefinition);
				case LanguageElementType.HTMLComment:
					return null;
				default:
					return null;
			}
		}

		/// <summary>
		/// Attributes whose conversion yields null are skipped, so the Lite element may hold fewer
		/// attributes than the source.
		/// </summary>
		void ConvertHtmlAttributes(HtmlElement element, LiteHtmlElement lite) {
			if (element == null || lite == null)
				return;
			HtmlAttributeCollection attributes = element.Attributes;
			if (attributes == null || attributes.Count == 0)
				return;
			foreach (HtmlAttribute attribute in attributes) {
				IHtmlAttribute convertedAttribute = Convert(attribute);
				if (convertedAttribute != null)
					lite.AddAttribute(convertedAttribute);
			}
		}

		/// <summary>
		/// Shared by every HTML-derived overload: it copies the name, attributes, location and fake
		/// flag, then converts child nodes last, so a subtype only has to add its own extra fields.
		/// Null on either side makes it do nothing.
		/// </summary>
		void ConvertHtmlElement(HtmlElement element, LiteHtmlElement lite) {
			if (element == null || lite == null)
				return;
			lite.Name = element.Name;
			ConvertHtmlAttributes(element, lite);
			ConvertLocation(lite, element);
			ConvertFakeFlag(lite, element);
			ConvertElementNodes(lite, element, element.Nodes);
		}

		public IAspDirective Convert(AspDirective element) {
			if (element == null)
				return null;
			LiteAspDirective result = new LiteAspDirective();
			ConvertHtmlElement(element, result);
			return result;
		}

		public IHtmlScriptDefinition Convert(HtmlScriptDefinition element) {
			if (element == null)
				return null;
			LiteHtmlScriptDefinition result = new LiteHtmlScriptDefinition();
			ConvertHtmlElement(element, result);
			result.Language = element.Language;
			result.ScriptText = element.ScriptText;
			result.CodeRange = ((IHtmlScriptDefinition)element).CodeRange;
			return result;
		}

		public IHtmlStyleDefinition Convert(HtmlStyleDefinition element) {
			if (element == null)
				return null;
			LiteHtmlStyleDefinition result = new LiteHtmlStyleDefinition();
			ConvertHtmlElement(element, result);
			result.StyleText = element.StyleText;
			result.TextRange = (TextRange)element.TextRange;
			return result;
		}

		public IHtmlElement Convert(HtmlElement element) {
			if (element == null)
				return null;
			LiteHtmlElement result = new LiteHtmlElement();
			ConvertHtmlElement(element, result);
			return result;
		}

		public IAspCodeEmbedding Convert(AspCodeEmbedding element) {
			if (element == null)
				return null;
			LiteAspCodeEmbedding result = new LiteAspCodeEmbedding();
			ConvertLocation(result, element);
			ConvertFakeFlag(result, element);
			// Only Razor embeddings get child nodes, taken from DetailNodes; other code embeddings
			// carry just location and the fake flag.
			if (element.IsRazorEmbedding)
				ConvertElementNodes(result, element, element.DetailNodes);
			return result;
		}

		public IHtmlAttribute Convert(HtmlAttribute element) {
			if (element == null)
				return null;
			// The inline expression is converted on its own and passed to the constructor along
			// with the raw Value text; the value range is then set separately from the element's
			// ValueRange.
			LiteExpression convertedExpression = ConvertExpression(element.InlineExpression);
			LiteHtmlAttribute result = new LiteHtmlAttribute(element.Name, convertedExpression, element.Value);
			result.SetValueRange((TextRange)element.ValueRange);
			ConvertLocation(result, element);
			ConvertFakeFlag(result, element);
			return result;
		}

		public IBaseXmlNode Convert(XmlAttributeDeclaration xmlNode) {
			if (xmlNode == null)
				return null;
			LiteXmlAttributeDeclaration result = new LiteXmlAttributeDeclaration();
			ConvertLocation(result, xmlNode);
			ConvertFakeFlag(result, xmlNode);
			return result;
		}

		#endregion

		/// <summary>
		/// Resets both cached file-node fields to null.
		/// </summary>
		public void CleanCaches() {
			_CachedFileNode = null;
			_CachedFileNodeProxy = null;
		}
	}
}
