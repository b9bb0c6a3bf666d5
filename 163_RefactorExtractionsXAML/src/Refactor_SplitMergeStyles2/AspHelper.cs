/*
 * Static helpers over CodeRush parse trees for HTML, ASP and CSS documents. They find the nearest
 * matching ancestor of an element and filter element collections by CLR type plus an element
 * filter. They also classify language IDs, detect runat-marked server controls and named ASP
 * directives, and copy a CSS rule's selectors and properties into arrays. The public overloads
 * wrap their type arguments in an ElementTypeFilter and pass it to one private ancestor walk or
 * one collection filter. Every member is static and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DevExpress.CodeRush.StructuralParser;

namespace Refactor_SplitMergeStyles2 {
  public class AspHelper {
    const string STR_APPLICATION_DIRECTIVE_NAME = "Application";
    const string STR_WEBHANDLER_DIRECTIVE_NAME = "WebHandler";
    const string STR_RUNAT_ATTRIBUTE_NAME = "runat";

    /// <summary>
    /// Walks up the Parent chain and returns the first node the filter accepts, which may be
    /// element itself. Returns null when element is null or no ancestor matches, so callers must
    /// check for null.
    /// </summary>
    static LanguageElement GetHtmlElementOrParent(LanguageElement element, ElementTypeFilter filter) {
      LanguageElement result = element;

      while (result != null && !filter.Apply(result)) {
        result = result.Parent;
      }
      return result;
    }

    static bool IsAspDirective(LanguageElement element) { return element is AspDirective; }

    /// <summary>
    /// The four public overloads differ only in how the ElementTypeFilter is built, from one or
    /// several LanguageElementType values or CLR Types, and each delegates to the private walk.
    /// </summary>
    public static LanguageElement GetHtmlElementOrParent(LanguageElement element, LanguageElementType type) {
      ElementTypeFilter filter = new ElementTypeFilter(type);
      return GetHtmlElementOrParent(element, filter);
    }

    public static LanguageElement GetHtmlElementOrParent(LanguageElement element, LanguageElementType[] types) {
      ElementTypeFilter filter = new ElementTypeFilter(types);
      return GetHtmlElementOrParent(element, filter);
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
    /// Starts the same search at element.Parent, so element itself is never returned. Element must
    /// be non-null or the Parent access throws.
    /// </summary>
    public static LanguageElement GetHtmlElementParent(LanguageElement element, LanguageElementType type) { return GetHtmlElementOrParent(element.Parent, type); }

    public static LanguageElement GetHtmlElementParent(LanguageElement element, LanguageElementType[] types) { return GetHtmlElementOrParent(element.Parent, types); }

    public static LanguageElement GetHtmlElementParent(LanguageElement element, Type type) { return GetHtmlElementOrParent(element.Parent, type); }

    public static LanguageElement GetHtmlElementParent(LanguageElement element, Type[] types) { return GetHtmlElementOrParent(element.Parent, types); }

    /// <summary>
    /// Keeps items that are instances of T and pass the filter, in collection order. Items of other
    /// types are skipped before the filter runs, so the filter only sees T instances. Duplicates
    /// stay duplicated, and empty input yields an empty list rather than null.
    /// </summary>
    public static List<T> FindElementsInCollection<T>(IEnumerable<LanguageElement> collection, IElementFilter filter) where T : LanguageElement {
      List<T> result = new List<T>();
      foreach (object o in collection) {
        if (o is T) {
          if (filter.Apply((IElement)o)) result.Add((T)o);
        }
      }
      return result;
    }

    public static List<T> FindElementsInCollection<T>(IEnumerable<LanguageElement> collection, LanguageElementType type) where T : LanguageElement {
      return FindElementsInCollection<T>(collection, new ElementTypeFilter(type));
    }

    public static List<T> FindElementsInCollection<T>(IEnumerable<LanguageElement> collection, Type type) where T : LanguageElement {
      return FindElementsInCollection<T>(collection, new ElementTypeFilter(type));
    }

    /// <summary>
    /// Exact, case-sensitive comparison against fixed IDs, so "xaml" or null returns false.
    /// </summary>
    public static bool IsXmlFamilyLanguage(string languageID) {
      return languageID == "HTML"         ||
             languageID == "HTMLX"        ||
             languageID == "HTML/XML"     ||
             languageID == "XML"          ||
             languageID == "XAML";
    }

    public static bool IsWebLanguage(string languageID) {
      return languageID == "HTML"       ||
             languageID == "HTMLX"      ||
             languageID == "JavaScript" ||
             languageID == "CSS";
    }

    /// <summary>
    /// Only the presence of a runat attribute is checked, not its value. A null element returns
    /// false.
    /// </summary>
    public static bool IsServerControl(HtmlElement htmlElement) {
      if (htmlElement == null) return false;

      return htmlElement.HasAttributes && (htmlElement.Attributes[STR_RUNAT_ATTRIBUTE_NAME] != null);
    }

    public static bool IsServerControl(LanguageElement element) { return IsServerControl(element as HtmlElement); }

    /// <summary>
    /// True only for an element that carries runat but was not parsed as a ServerControlElement, so
    /// a tag parsed as ServerControlElement returns false even with runat.
    /// </summary>
    public static bool IsHtmlControl(HtmlElement htmlElement) {
      if (htmlElement == null) return false;
      return !(htmlElement is ServerControlElement) && IsServerControl(htmlElement);
    }

    /// <summary>
    /// Examines only direct children in parent.Nodes, not deeper descendants. A null parent yields
    /// an empty list.
    /// </summary>
    public static IEnumerable<HtmlElement> GetNestedServerControls(HtmlElement parent) {
      List<HtmlElement> result = new List<HtmlElement>();
      if (parent == null)
        return result;

      foreach (LanguageElement childElement in parent.Nodes)
        if (IsServerControl(childElement)) result.Add((HtmlElement)childElement);
      return result;
    }

    /// <summary>
    /// Lower-cases with the invariant culture only for HTML controls, e.g. "OnClick" becomes
    /// "onclick"; otherwise the string is returned unchanged. targetString must be non-null when
    /// isHtmlControl is true.
    /// </summary>
    public static string CorrectCaseForServerControlIfNeeded(bool isHtmlControl, string targetString) {
      if (isHtmlControl) return targetString.ToLowerInvariant();
      return targetString;
    }

    public static string CorrectCaseForServerControlIfNeeded(HtmlElement element, string targetString) { return CorrectCaseForServerControlIfNeeded(IsHtmlControl(element), targetString); }

    public static bool IsHtmlControl(LanguageElement element) { return IsHtmlControl(element as HtmlElement); }

    /// <summary>
    /// The name comparison ignores case, so a directive named "application" also matches.
    /// </summary>
    public static bool IsApplicationDirective(LanguageElement element) {
      return IsAspDirective(element) &&
             (string.Compare(element.Name, STR_APPLICATION_DIRECTIVE_NAME, true) == 0);
    }

    public static bool IsWebHandlerDirective(LanguageElement element) {
      return IsAspDirective(element) &&
             (string.Compare(element.Name, STR_WEBHANDLER_DIRECTIVE_NAME, true) == 0);
    }

    /// <summary>
    /// Returns null both for a null rule and for a rule with no selectors, never an empty array, so
    /// callers test for null rather than length.
    /// </summary>
    public static CssSelector[] GetCssSelectorsArray(CssStyleRule rule) {
      if (rule == null) return null;

      if (rule.Selectors != null && rule.Selectors.Count > 0) return (CssSelector[])rule.Selectors.ToArray(typeof(CssSelector));
      return null;
    }

    public static CssPropertyDeclaration[] GetCssPropertyDeclarationsArray(CssStyleRule rule) {
      if (rule == null) return null;

      if (rule.Properties != null && rule.Properties.Count > 0) return (CssPropertyDeclaration[])rule.Properties.ToArray(typeof(CssPropertyDeclaration));
      return null;
    }

    public static bool IsElementInCssFile(LanguageElement element) {
      if (element == null || element.FileNode == null) return false;
      // The extension comparison is ordinal and ignores case, so "Site.CSS" counts. An element
      // with no FileNode returns false.
      return string.Compare(Path.GetExtension(element.FileNode.FilePath), ".css", StringComparison.OrdinalIgnoreCase) == 0;
    }
  }
}
