/*
 * Static helpers that classify parsed markup elements and walk up their parent chains. Every
 * GetHtmlElementOrParent overload wraps its type or types in an ElementTypeFilter and hands it to
 * one private loop that climbs Parent links, while the GetHtmlElementParent overloads start that
 * climb one level higher. Server-control checks rest on a runat attribute being present, and
 * directive checks on the element being an AspDirective with a given name compared
 * case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Web;
using DevExpress.Refactor.Core.ASP;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ToggleViewState {
    public class AspHelper {
        #region Constants
        #region AspDirectives
        const string STR_APPLICATION_DIRECTIVE_NAME = "Application";
        const string STR_WEBHANDLER_DIRECTIVE_NAME = "WebHandler";
        #endregion AspDirectives
        const string STR_RUNAT_ATTRIBUTE_NAME = "runat";
        #endregion Constants

        #region Common
        /// <summary>
        /// Returns the element itself if the filter accepts it, else the nearest accepted ancestor,
        /// or null when the chain runs out first or the element passed in is null.
        /// </summary>
        static LanguageElement GetHtmlElementOrParent(LanguageElement element, ElementFilterBase filter) {
            LanguageElement parentElement = element;
            while(parentElement != null && !filter.Apply(parentElement)) {
                parentElement = parentElement.Parent;
            }
            return parentElement;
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
        public static LanguageElement GetHtmlElementOrParent(LanguageElement element, Type type) {
            ElementTypeFilter filter = new ElementTypeFilter(type);
            return GetHtmlElementOrParent(element, filter);
        }
        public static LanguageElement GetHtmlElementOrParent(LanguageElement element, Type[] types) {
            ElementTypeFilter filter = new ElementTypeFilter(types);
            return GetHtmlElementOrParent(element, filter);
        }
        /// <summary>
        /// Skips the element itself, so a match on the element is ignored; element must be non-null
        /// because its Parent is read directly.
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
        /// <summary>
        /// Exact, case-sensitive match against four IDs, so "xml" or "Xaml" return false.
        /// </summary>
        public static bool IsXmlFamilyLanguage(string languageID) {
            return (languageID == "HTML" || languageID == "HTML/XML" || languageID == "XML" || languageID == "XAML") ? true : false;
        }
        #endregion Common

        #region Server/Html controls
        /// <summary>
        /// True only when the element has attributes and the lookup by runat gives a non-null
        /// result; a null element yields false.
        /// </summary>
        public static bool IsServerControl(HtmlElement htmlElement) {
            if(htmlElement == null)
                return false;
            return (htmlElement.HasAttributes && htmlElement.Attributes[STR_RUNAT_ATTRIBUTE_NAME] != null);
        }
        public static bool IsServerControl(LanguageElement element) {
            return IsServerControl(element as HtmlElement);
        }
        public static bool IsHtmlControl(HtmlElement htmlElement) {
            if(htmlElement == null)
                return false;
            // True for an element that has a runat attribute but is not a ServerControlElement: a
            // plain element carrying runat passes, while a ServerControlElement never does.
            return (!(htmlElement is ServerControlElement)) && IsServerControl(htmlElement);
        }
        public static List<HtmlElement> GetNestedServerControls(HtmlElement parent) {
            List<HtmlElement> result = new List<HtmlElement>();
            if(parent == null)
                return result;
            // Only direct children are checked, not deeper descendants; a null parent gives an
            // empty list rather than null.
            foreach(LanguageElement item in parent.Nodes) {
                if(IsServerControl(item))
                    result.Add(item as HtmlElement);
            }
            return result;
        }
        /// <summary>
        /// Lower-cases with the invariant culture only for HTML controls, so "Visible" becomes
        /// "visible"; otherwise the string is returned unchanged. targetString must be non-null
        /// when isHtmlControl is true.
        /// </summary>
        public static string CorrectCaseForServerControlIfNeeded(bool isHtmlControl, string targetString) {
            if(isHtmlControl)
                return targetString.ToLowerInvariant();
            else
                return targetString;
        }
        public static string CorrectCaseForServerControlIfNeeded(HtmlElement element, string targetString) {
            return CorrectCaseForServerControlIfNeeded(AspHelper.IsHtmlControl(element), targetString);
        }
        public static bool IsHtmlControl(LanguageElement element) {
            return IsHtmlControl(element as HtmlElement);
        }
        #endregion Server/Html controls
        #region Directives
        public static bool IsApplicationDirective(LanguageElement element) {
            // The name comparison ignores case, so "application" and "APPLICATION" both match;
            // elements that are not directives return false before the name is read.
            return IsAspDirective(element) && string.Compare(element.Name, STR_APPLICATION_DIRECTIVE_NAME, true) == 0;
        }
        public static bool IsWebHandlerDirective(LanguageElement element) {
            return IsAspDirective(element) && string.Compare(element.Name, STR_WEBHANDLER_DIRECTIVE_NAME, true) == 0;
        }
        #endregion Directives
    }
}
