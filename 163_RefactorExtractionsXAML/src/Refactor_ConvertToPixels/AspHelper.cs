/*
 * Static helpers for the CodeRush structural parser tree of markup and CSS code. They walk up the
 * Parent chain to the first element that passes a type filter, collect matching elements from a
 * sequence, sort language IDs into groups, spot runat server controls and ASP directives, and read
 * the contents of CSS rules. No state is kept. Every public lookup overload builds an
 * ElementTypeFilter and hands it to the private Parent walker or to the generic collector.
 */
using System;
using System.IO;
using System.Collections.Generic;

using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ConvertToPixels
{ 
	public class AspHelper
	{
		private const string STR_APPLICATION_DIRECTIVE_NAME = "Application";
		private const string STR_WEBHANDLER_DIRECTIVE_NAME = "WebHandler";
		private const string STR_RUNAT_ATTRIBUTE_NAME = "runat";

		/// <summary>
		/// Tests the element itself first, then each ancestor in turn, and returns the first one
		/// the filter accepts. It returns null if it reaches the root with no match, or if the
		/// starting element is null.
		/// </summary>
		private static LanguageElement GetHtmlElementOrParent(LanguageElement element, ElementTypeFilter filter)
		{
			LanguageElement temp = element;
			while (temp != null && !filter.Apply(temp))
				temp = temp.Parent;
			return temp;
		}
		private static bool IsAspDirective(LanguageElement element)
		{
			return element is AspDirective;
		}
		public static LanguageElement GetHtmlElementOrParent(LanguageElement element, LanguageElementType type)
		{
			ElementTypeFilter filter = new ElementTypeFilter(type);
			return GetHtmlElementOrParent(element, filter);
		}
		public static LanguageElement GetHtmlElementOrParent(LanguageElement element, LanguageElementType[] types)
		{
			ElementTypeFilter filter = new ElementTypeFilter(types);
			return GetHtmlElementOrParent(element, filter);
		}
		public static LanguageElement GetHtmlElementOrParent(LanguageElement element, Type type)
		{
			ElementTypeFilter filter = new ElementTypeFilter(type);
			return GetHtmlElementOrParent(element, filter);
		}
		public static LanguageElement GetHtmlElementOrParent(LanguageElement element, Type[] types)
		{
			ElementTypeFilter filter = new ElementTypeFilter(types);
			return GetHtmlElementOrParent(element, filter);
		}
		/// <summary>
		/// The Parent variants skip the element itself and start at its parent, so element must not
		/// be null here because its Parent is read directly.
		/// </summary>
		public static LanguageElement GetHtmlElementParent(LanguageElement element, LanguageElementType type)
		{
			return GetHtmlElementOrParent(element.Parent, type);
		}
		public static LanguageElement GetHtmlElementParent(LanguageElement element, LanguageElementType[] types)
		{
			return GetHtmlElementOrParent(element.Parent, types);
		}
		public static LanguageElement GetHtmlElementParent(LanguageElement element, Type type)
		{
			return GetHtmlElementOrParent(element.Parent, type);
		}
		public static LanguageElement GetHtmlElementParent(LanguageElement element, Type[] types)
		{
			return GetHtmlElementOrParent(element.Parent, types);
		}
		/// <summary>
		/// An element is kept only if it is a T and also passes the filter. Input order is kept,
		/// and the result is a new list that may be empty.
		/// </summary>
		public static List<T> FindElementsInCollection<T>(IEnumerable<LanguageElement> collection, IElementFilter filter) where T : LanguageElement
		{
			List<T> result = new List<T>();
			foreach (LanguageElement element in collection)
				if ((element is T) && filter.Apply(element))
					result.Add((T)element);
			return result;
		}
		public static List<T> FindElementsInCollection<T>(IEnumerable<LanguageElement> collection, LanguageElementType type) where T : LanguageElement
		{
			return FindElementsInCollection<T>(collection, new ElementTypeFilter(type));
		}
		public static List<T> FindElementsInCollection<T>(IEnumerable<LanguageElement> collection, Type type) where T : LanguageElement
		{
			return FindElementsInCollection<T>(collection, new ElementTypeFilter(type));
		}
		/// <summary>
		/// The comparisons are exact and case-sensitive. XML and XAML count as XML-family but not
		/// as web languages, while JavaScript and CSS count only as web languages.
		/// </summary>
		public static bool IsXmlFamilyLanguage(string languageID)
		{
			return  languageID == "HTMLX" ||
					languageID == "HTML" ||
					languageID == "HTML/XML" ||
					languageID == "XML" ||
					languageID == "XAML";
		}
		public static bool IsWebLanguage(string languageID)
		{
			return  languageID == "HTMLX" ||
					languageID == "HTML" ||
					languageID == "JavaScript" ||
					languageID == "CSS";
		}
		/// <summary>
		/// Any element with a runat attribute counts, whatever its value, because only a non-null
		/// lookup is checked.
		/// </summary>
		public static bool IsServerControl(HtmlElement htmlElement)
		{
			if (htmlElement == null)
				return false;
			return htmlElement.HasAttributes && htmlElement.Attributes[STR_RUNAT_ATTRIBUTE_NAME] != null;
		}
		public static bool IsServerControl(LanguageElement element)
		{
			return IsServerControl(element as HtmlElement);
		}
		/// <summary>
		/// True only for elements that carry runat but are not ServerControlElement instances, so
		/// parsed server controls are excluded.
		/// </summary>
		public static bool IsHtmlControl(HtmlElement htmlElement)
		{
			if (htmlElement == null)
				return false;
			return !(htmlElement is ServerControlElement) && IsServerControl(htmlElement);
		}
		/// <summary>
		/// Only direct children in Nodes are examined, not deeper descendants. A null parent gives
		/// an empty list.
		/// </summary>
		public static IEnumerable<HtmlElement> GetNestedServerControls(HtmlElement parent)
		{
			List<HtmlElement> result = new List<HtmlElement>();
			if (parent == null)
				return result;

			foreach (LanguageElement element in parent.Nodes)
				if (IsServerControl(element))
					result.Add(element as HtmlElement);
			return result;
		}
		/// <summary>
		/// Lowercases with the invariant culture only for HTML controls. Other strings come back
		/// unchanged, and a null string with true throws.
		/// </summary>
		public static string CorrectCaseForServerControlIfNeeded(bool isHtmlControl, string targetString)
		{
			if (isHtmlControl)
				return targetString.ToLowerInvariant();
			return targetString;
		}
		public static string CorrectCaseForServerControlIfNeeded(HtmlElement element, string targetString)
		{
			return CorrectCaseForServerControlIfNeeded(IsHtmlControl(element), targetString);
		}
		public static bool IsHtmlControl(LanguageElement element)
		{
			return IsHtmlControl(element as HtmlElement);
		}
		/// <summary>
		/// The name comparison ignores case, so a directive named "application" also matches.
		/// </summary>
		public static bool IsApplicationDirective(LanguageElement element)
		{
			return IsAspDirective(element) && String.Compare(element.Name, STR_APPLICATION_DIRECTIVE_NAME, true) == 0;
		}
		public static bool IsWebHandlerDirective(LanguageElement element)
		{
			return IsAspDirective(element) && String.Compare(element.Name, STR_WEBHANDLER_DIRECTIVE_NAME, true) == 0;
		}
		/// <summary>
		/// Returns null both for a null rule and for missing or empty selectors, never an empty
		/// array.
		/// </summary>
		public static CssSelector[] GetCssSelectorsArray(CssStyleRule rule)
		{
			if (rule == null)
				return null;
			if (rule.Selectors != null && rule.Selectors.Count > 0)
				return (CssSelector[])rule.Selectors.ToArray(typeof(CssSelector));
			return null;
		}
		public static CssPropertyDeclaration[] GetCssPropertyDeclarationsArray(CssStyleRule rule)
		{
			if (rule == null)
				return null;
			if (rule.Properties != null && rule.Properties.Count > 0)
				return (CssPropertyDeclaration[])rule.Properties.ToArray(typeof(CssPropertyDeclaration));
			return null;
		}
		/// <summary>
		/// The extension is compared ordinally and ignoring case, so "Site.CSS" counts as well.
		/// </summary>
		public static bool IsElementInCssFile(LanguageElement element)
		{
			if (element == null || element.FileNode == null)
				return false;
			return String.Compare(Path.GetExtension(element.FileNode.FilePath), ".css", StringComparison.OrdinalIgnoreCase) == 0;
		}
	}
}
