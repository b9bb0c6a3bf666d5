/*
 * Static helpers over the CodeRush parse tree of ASP.NET markup and CSS. They walk up from an
 * element to the nearest ancestor that passes a type test, read a page's theme name, and find
 * directives, server controls and Register directives in a scope. They also filter element
 * collections, classify language IDs and elements, and build new SkinID and runat attributes. Most
 * overloads only wrap their type arguments in an ElementTypeFilter, or start from the parent, and
 * pass the work to one worker, so changes in behaviour belong in that worker. No state is held;
 * each method works from its arguments and the tree they sit in.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_MoveStyleAttributesToTheme {
	public class AspHelper {
		/// <summary>
		/// Directive names are matched ignoring case, so "application" or "WEBHANDLER" also
		/// qualify.
		/// </summary>
		const string STR_Application_Directive_Name = "Application";
		const string STR_Webhandler_Directive_Name = "WebHandler";

		/// <summary>
		/// An attribute with this name is what IsServerControl tests for;
		/// GetRunAtAttributeDefinition also uses it for the attribute it creates.
		/// </summary>
		const string STR_RunAt_Attribute_Name = "runat";
		const string STR_Theme_Attribute_Name = "Theme";
		const string STR_StyleSheetTheme_Attribute_Name = "StyleSheetTheme";

		#region Search for elements
		/// <summary>
		/// Tests the element itself first, then each parent in turn up to the root. It returns the
		/// first element the filter accepts, or null when the walk runs past the root; a null start
		/// returns null at once.
		/// </summary>
		static LanguageElement GetHtmlElementOrParent(LanguageElement element, ElementTypeFilter filter) {
			LanguageElement result = element;
			while (result != null && !filter.Apply(result)) {
				result = result.Parent;
			}
			return result;
		}
		static bool IsAspDirective(LanguageElement element) {
			return element is AspDirective;
		}

		public static LanguageElement GetHtmlElementOrParent(LanguageElement element, LanguageElementType type) {
			ElementTypeFilter filter = new ElementTypeFilter(type);
			return GetHtmlElementOrParent(element, filter);
		}
		public static LanguageElement GetHtmlElementOrParent(LanguageElement element, LanguageElementType[] types) {
			ElementTypeFilter filter = new ElementTypeFilter(types);
			return GetHtmlElementOrParent(element, filter);
		}
		/// <summary>The element, or the nearest of its parents, that is a T; null when none is.</summary>
		public static T GetHtmlElementOrParent<T>(LanguageElement element) where T : LanguageElement {
			LanguageElement result = element;
			while (result != null && !(result is T))
				result = result.Parent;
			return result as T;
		}
		public static LanguageElement GetHtmlElementOrParent(LanguageElement element, Type type) {
			ElementTypeFilter filter = new ElementTypeFilter(type);
			return GetHtmlElementOrParent(element, filter);
		}
		public static LanguageElement GetHtmlElementOrParent(LanguageElement element, Type[] types) {
			ElementTypeFilter filter = new ElementTypeFilter(types);
			return GetHtmlElementOrParent(element, filter);
		}

		/// <summary>
		/// Starts at element.Parent, so the element itself is never returned. Its Parent is read
		/// before any null check, so element must not be null.
		/// </summary>
		public static LanguageElement GetHtmlElementParent(LanguageElement element, LanguageElementType type) {
			return GetHtmlElementOrParent(element.Parent, type);
		}
		public static LanguageElement GetHtmlElementParent(LanguageElement element, LanguageElementType[] types) {
			return GetHtmlElementOrParent(element.Parent, types);
		}
		public static LanguageElement GetHtmlElementParent(LanguageElement element, Type type) {
			return GetHtmlElementOrParent(element.Parent, type);
		}
		public static LanguageElement GetHtmlElementParent(LanguageElement element, Type[] types) {
			return GetHtmlElementOrParent(element.Parent, types);
		}
		#endregion Search for elements

		#region Pages
		/// <summary>
		/// Each missing link (no element, no file node, no page directive or no theme attribute)
		/// gives String.Empty rather than null, so callers can treat "no theme" and "empty theme"
		/// alike.
		/// </summary>
		public static string GetPageThemeName(LanguageElement startElement) {
			if (startElement == null)
				return String.Empty;
			SourceFile file = startElement.FileNode;
			if (file == null)
				return String.Empty;
			// Only the first page directive found by the parser's child search is read.
			PageDirective pageDirective = file.FindChildByElementType(LanguageElementType.PageDirective) as PageDirective;
			if (pageDirective == null)
				return String.Empty;
			HtmlAttribute attribute = GetThemeAttribute(pageDirective);
			if (attribute == null)
				return String.Empty;
			return attribute.Value;
		}
		static HtmlAttribute GetThemeAttribute(PageDirective pageDirective) {
			// Theme takes precedence: with Theme="Blue" and StyleSheetTheme="Red" the result is
			// Blue; StyleSheetTheme is read only when Theme is absent.
			HtmlAttribute result = pageDirective.Attributes[STR_Theme_Attribute_Name];
			if (result == null)
				result = pageDirective.Attributes[STR_StyleSheetTheme_Attribute_Name];
			return result;
		}

		/// <summary>
		/// Returns last known UserControl or Application directive before specified element. Null if no UserControl or Application directive found.
		/// </summary>
		public static AspDirective GetLastStartOfScopeAspDirective(LanguageElement scope) {
			// A budget of 0 lets the search pass one non-directive element; see the worked case in
			// the overload.
			int lookupLenght = 0;
			return GetLastStartOfScopeAspDirective(scope, lookupLenght);
		}
		/// <summary>
		/// Returns last known UserControl or Application directive before specified element. Null if no UserControl or Application directive found.
		/// </summary>
		/// <param name="scope">Target element.</param>
		/// <param name="lookupLenght">Number of elements to parse (Comment and UnknowEscapeTag and Directive stubds).</param>
		public static AspDirective GetLastStartOfScopeAspDirective(LanguageElement scope, int lookupLenght) {
			if (scope == null)
				return null;
			// Directives are not counted against the budget; only other elements are. With budget
			// 0 and siblings comment, directive A, directive B, text: the comment raises the count
			// to 1, A is skipped because its next sibling is a directive, and B is returned. A
			// second non-directive before any directive would find the count (1) above the budget
			// and return null. Any AspDirective is accepted whatever its name.
			ElementEnumerable iterator = new ElementEnumerable(scope, false);
			int LookUpedElements = 0;
			foreach (object item in iterator) {
				AspDirective resultAspDirective = item as AspDirective;
				if (resultAspDirective == null) {
					if (LookUpedElements > lookupLenght)
						return null;
					LookUpedElements++;
					continue;
				}
				// Skipping a directive that has another directive as next sibling yields the last
				// directive of a run.
				if (resultAspDirective.NextSibling is AspDirective)
					continue;
				return resultAspDirective;
			}
			return null;
		}
		public static ServerControlElement GetFirstServerControlInScope(LanguageElement scope) {
			if (scope == null)
				return null;
			// The enumerator already filters by type; the cast only guards the result, and the
			// first match in enumeration order wins.
			foreach (object item in new ElementEnumerable(scope, LanguageElementType.ServerControlElement, false)) {
				ServerControlElement resultControl = item as ServerControlElement;
				if (resultControl != null)
					return resultControl;
			}
			return null;
		}
		public static RegisterDirective FindRegisterDirectiveInScope(LanguageElement scope, string tagPrefix) {
			if (scope == null || string.IsNullOrEmpty(tagPrefix))
				return null;
			foreach (object item in new ElementEnumerable(scope, LanguageElementType.RegisterDirective)) {
				RegisterDirective resultDirective = item as RegisterDirective;
				// The prefix comparison uses ==, so it is case-sensitive; a null or empty prefix
				// returns null before any search.
				if (resultDirective != null && resultDirective.TagPrefix == tagPrefix)
					return resultDirective;
			}
			return null;
		}
		public static RegisterDirective FindControlRegisterDirective(ServerControlElement control) {
			if (control == null)
				return null;
			SourceFile file = control.FileNode;
			if (file == null)
				return null;
			// Searches the whole file, not just the control's surroundings, for a Register
			// directive with the control's tag prefix.
			string prefix = control.TagPrefix;
			return FindRegisterDirectiveInScope(file, prefix);
		}

		/// <summary>
		/// Builds the whole result list eagerly. Items that are not T are dropped before the filter
		/// runs, so the filter only ever sees T instances.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<T> FindElementsInCollection<T>(System.Collections.Generic.IEnumerable<LanguageElement> collection, IElementFilter filter) where T : LanguageElement {
			List<T> result = new List<T>();
			foreach (object item in collection) {
				if (!(item is T))
					continue;
				if (!filter.Apply((IElement)item))
					continue;
				result.Add((T)item);
			}
			return result;
		}
		public static System.Collections.Generic.IEnumerable<T> FindElementsInCollection<T>(System.Collections.Generic.IEnumerable<LanguageElement> collection, LanguageElementType type) where T : LanguageElement {
			return FindElementsInCollection<T>(collection, (IElementFilter)new ElementTypeFilter(type));
		}
		public static System.Collections.Generic.IEnumerable<T> FindElementsInCollection<T>(System.Collections.Generic.IEnumerable<LanguageElement> collection, Type type) where T : LanguageElement {
			return FindElementsInCollection<T>(collection, (IElementFilter)new ElementTypeFilter(type));
		}
		public static System.Collections.Generic.IEnumerable<T> FindElementsInCollection<T>(System.Collections.Generic.IEnumerable<T> collection, IElementFilter filter) where T : LanguageElement {
			// The cast to a LanguageElement sequence makes the call bind to the list-building
			// overload instead of this one.
			return FindElementsInCollection<T>((System.Collections.Generic.IEnumerable<LanguageElement>)collection, filter);
		}
		/// <summary>
		/// Returns the first item in enumeration order that the filter accepts, or null when none
		/// does or the collection is empty.
		/// </summary>
		public static T FindFirstElementInCollection<T>(System.Collections.Generic.IEnumerable<T> collection, IElementFilter filter) where T : LanguageElement {
			foreach (T item in collection) {
				if (filter.Apply(item))
					return (T)item;
			}
			return null;
		}
		#endregion Pages

		#region Asp.Net
		/// <summary>
		/// IDs are compared exactly and case-sensitively against a fixed set that includes XML and
		/// XAML.
		/// </summary>
		public static bool IsXmlFamilyLanguage(string languageID) {
			return
				languageID == "HTML" ||
				languageID == "HTML" ||
				languageID == "HTMLX" ||
				languageID == "HTML/XML" ||
				languageID == "XML" ||
				languageID == "XAML";
		}

		/// <summary>
		/// Unlike IsXmlFamilyLanguage, this set takes in JavaScript and CSS but not XML or XAML.
		/// </summary>
		public static bool IsWebLanguage(string languageID) {
			return
				languageID == "HTML" ||
				languageID == "HTML" ||
				languageID == "HTMLX" ||
				languageID == "JavaScript" ||
				languageID == "CSS";
		}

		/// <summary>
		/// Returns null both for non-HTML elements and for HTML elements without attributes.
		/// </summary>
		static DevExpress.CodeRush.StructuralParser.HtmlElement CanonicHtmlElement(LanguageElement element) {
			DevExpress.CodeRush.StructuralParser.HtmlElement result = element as DevExpress.CodeRush.StructuralParser.HtmlElement;
			if (result == null)
				return null;
			if (!result.HasAttributes)
				return null;
			return result;
		}
		public static bool IsServerControl(DevExpress.CodeRush.StructuralParser.HtmlElement htmlElement) {
			if (htmlElement == null)
				return false;
			// HasAttributes is checked before the runat lookup on Attributes.
			return htmlElement.HasAttributes && htmlElement.Attributes[STR_RunAt_Attribute_Name] != null;
		}
		public static bool IsServerControl(LanguageElement element) {
			return IsServerControl(element as DevExpress.CodeRush.StructuralParser.HtmlElement);
		}
		public static bool IsHtmlControl(DevExpress.CodeRush.StructuralParser.HtmlElement htmlElement) {
			if (htmlElement == null)
				return false;
			// True only for a plain HTML tag marked runat, such as a div with runat; parsed ASP
			// server control elements are excluded.
			return !(htmlElement is ServerControlElement) && IsServerControl(htmlElement);
		}
		[Obsolete("Use ElementEnumerable with appropriate filter instead.", false)]
		public static System.Collections.Generic.IEnumerable<DevExpress.CodeRush.StructuralParser.HtmlElement> GetNestedServerControls(DevExpress.CodeRush.StructuralParser.HtmlElement parent) {
			List<DevExpress.CodeRush.StructuralParser.HtmlElement> result = new List<DevExpress.CodeRush.StructuralParser.HtmlElement>();
			if (parent == null)
				return result;
			// Only direct child nodes are examined, not deeper descendants. The cast is valid
			// because IsServerControl is true only for HtmlElement instances.
			foreach (LanguageElement item in parent.Nodes) {
				if (IsServerControl(item))
					result.Add((DevExpress.CodeRush.StructuralParser.HtmlElement)item);
			}
			return result;
		}
		public static string CorrectCaseForServerControlIfNeeded(bool isHtmlControl, string targetString) {
			// Plain HTML tags running at the server get the lower-cased string; ASP server
			// controls keep the given case.
			if (isHtmlControl)
				return targetString.ToLowerInvariant();
			return targetString;
		}
		public static string CorrectCaseForServerControlIfNeeded(DevExpress.CodeRush.StructuralParser.HtmlElement element, string targetString) {
			return CorrectCaseForServerControlIfNeeded(IsHtmlControl(element), targetString);
		}
		public static bool IsHtmlControl(LanguageElement element) {
			return IsHtmlControl(element as DevExpress.CodeRush.StructuralParser.HtmlElement);
		}
		public static bool IsApplicationDirective(LanguageElement element) {
			// Matches any AspDirective whose name equals "Application" ignoring case.
			return IsAspDirective(element) && string.Compare(element.Name, STR_Application_Directive_Name, true) == 0;
		}
		public static bool IsWebHandlerDirective(LanguageElement element) {
			return IsAspDirective(element) && string.Compare(element.Name, STR_Webhandler_Directive_Name, true) == 0;
		}

		public static CssSelector[] GetCssSelectorsArray(CssStyleRule rule) {
			if (rule == null)
				return null;
			// Gives null rather than an empty array when the rule has no selectors.
			if (rule.Selectors != null && rule.Selectors.Count > 0)
				return (CssSelector[])rule.Selectors.ToArray(typeof(CssSelector));
			return null;
		}
		public static CssPropertyDeclaration[] GetCssPropertyDeclarationsArray(CssStyleRule rule) {
			if (rule == null)
				return null;
			if (rule.Properties != null && rule.Properties.Count > 0)
				return (CssPropertyDeclaration[])rule.Properties.ToArray(typeof(CssPropertyDeclaration));
			return null;
		}

		public static bool IsElementInCssFile(LanguageElement element) {
			if (element == null || element.FileNode == null)
				return false;
			// The extension is compared ignoring case, so "Site.CSS" counts as a CSS file; a file
			// path with no extension gives false.
			return string.Compare(System.IO.Path.GetExtension(element.FileNode.FilePath), ".css", StringComparison.OrdinalIgnoreCase) == 0;
		}
		#endregion Asp.Net


		/// <summary>
		/// Yields null for a null or empty ID. Otherwise it builds a new, unattached attribute
		/// SkinID='id' in single quotes that the caller must insert.
		/// </summary>
		public static HtmlAttribute GetSkinIdAttributeDefinition(string skinID) {
			if (string.IsNullOrEmpty(skinID))
				return null;
			HtmlAttribute skinIdAttribute = new HtmlAttribute();
			skinIdAttribute.Name = "SkinID";
			skinIdAttribute.Value = skinID;
			skinIdAttribute.AttributeQuoteType = QuoteType.SingleQuote;
			return skinIdAttribute;
		}
		public static HtmlAttribute GetRunAtAttributeDefinition() {
			HtmlAttribute runAtAttribute = new HtmlAttribute();
			runAtAttribute.Name = STR_RunAt_Attribute_Name;
			// The new attribute renders as runat='server' in single quotes and is not attached to
			// any element.
			runAtAttribute.Value = "server";
			runAtAttribute.AttributeQuoteType = QuoteType.SingleQuote;
			return runAtAttribute;
		}
	}
}
