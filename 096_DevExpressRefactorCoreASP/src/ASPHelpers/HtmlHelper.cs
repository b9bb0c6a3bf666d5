/*
 * Searches a parser node tree depth-first for HtmlElement nodes that a TagSearchParameters
 * accepts. SearchTags gathers every match and SearchFirstTagSpecified returns the first one, and
 * both visit nodes in the same pre-order. The public wrappers build a TagSearchParameters from a
 * type, name, id or attribute, fill the unused slots with empty strings and pass it to
 * GetSpecificTagsList. GetAttributesFullRange and the ScopeHasHtmlElement overloads are small
 * helpers built on an element's attributes and on these searches.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core.ASP.ASPHelpers {
	public class HtmlHelper {

		/// <summary>
		/// Appends matches in pre-order, a parent before its descendants; items already in
		/// collection are kept, and a null argument makes the call do nothing.
		/// </summary>
		public static void SearchTags(NodeList scope, TagSearchParameters param, List<HtmlElement> collection) {
			if (scope == null || param == null || collection == null)
				return;
			for (int i = 0; i < scope.Count; i++) {
				LanguageElement element = scope[i] as LanguageElement;
				if (element != null) {
					if (element is HtmlElement) {
						if (param.Match((HtmlElement)element))
							collection.Add((HtmlElement)element);
					}
					// Recursion enters the children of every LanguageElement, not only HTML ones,
					// so tags nested inside other nodes are still found.
					if ((element.Nodes.Count > 0))
						SearchTags(element.Nodes, param, collection);
				}
			}
		}

		/// <summary>
		/// Returns the first match in the same pre-order as SearchTags and stops at once, so a
		/// matching parent is returned before any of its descendants.
		/// </summary>
		public static HtmlElement SearchFirstTagSpecified(NodeList scope, TagSearchParameters param) {
			if (scope == null || param == null)
				return null;
			for (int i = 0; i < scope.Count; i++) {
				LanguageElement element = scope[i] as LanguageElement;
				if (element != null) {
					if (element is HtmlElement) {
						if (param.Match((HtmlElement)element))
							return (HtmlElement)element;
					}
					if ((element.Nodes.Count > 0)) {
						HtmlElement temp = SearchFirstTagSpecified(element.Nodes, param);
						if (temp != null)
							return temp;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Never returns null: null arguments give an empty list.
		/// </summary>
		public static List<HtmlElement> GetSpecificTagsList(NodeList scope, TagSearchParameters param) {
			List<HtmlElement> collection = new List<HtmlElement>();
			if (scope == null || param == null)
				return collection;
			SearchTags(scope, param, collection);
			return collection;
		}

		public static List<HtmlElement> GetTagsWithSpecificType(NodeList scope, HtmlElementType type) {
			TagSearchParameters parameter = new TagSearchParameters(type, string.Empty, string.Empty,
			                                                        string.Empty, string.Empty);
			return GetSpecificTagsList(scope, parameter);
		}

		public static List<HtmlElement> GetTagsWithSpecificName(NodeList scope, string name) {
			TagSearchParameters parameter = new TagSearchParameters(name, string.Empty, string.Empty, string.Empty);
			return GetSpecificTagsList(scope, parameter);
		}

		public static List<HtmlElement> GetTagsWithSpecificTypeAndID(NodeList scope, HtmlElementType type, string id) {
			TagSearchParameters parameter = new TagSearchParameters(type, string.Empty, id, string.Empty, string.Empty);
			return GetSpecificTagsList(scope, parameter);
		}

		/// <summary>
		/// Retrieves html tags containing specific attribute(name)
		/// </summary>
		public static List<HtmlElement> GetTagsWithSpecificAttributeName(NodeList scope, string attributeName) {
			TagSearchParameters parameter = new TagSearchParameters(string.Empty, string.Empty, attributeName, string.Empty);
			return GetSpecificTagsList(scope, parameter);
		}

		public static List<HtmlElement> GetTagsWithSpecificTypeAndAttributeName(NodeList scope, HtmlElementType type, string attributeName) {
			TagSearchParameters parameter = new TagSearchParameters(type, string.Empty, string.Empty, attributeName, string.Empty);
			return GetSpecificTagsList(scope, parameter);
		}

		public static List<HtmlElement> GetTagsWithSpecificAttribute(NodeList scope, HtmlElementType type, HtmlAttribute attribute) {
			// Unlike the other wrappers, a null attribute gives null rather than an empty list.
			if (attribute == null)
				return null;
			TagSearchParameters parameter = new TagSearchParameters(type, string.Empty, string.Empty, attribute.Name, 
																	attribute.Value);
			return GetSpecificTagsList(scope, parameter);
		}

		public static SourceRange GetAttributesFullRange(HtmlElement element) {
			if (element == null)
				return SourceRange.Empty;
			HtmlAttributeCollection attributes = element.Attributes;
			if (attributes == null || attributes.Count <= 0)
				return SourceRange.Empty;
			// Spans from the first attribute's start to the last attribute's end, so the
			// whitespace between attributes is included.
			return new SourceRange(attributes[0].Range.Start, attributes[attributes.Count - 1].Range.End);
		}

		public static bool ScopeHasHtmlElement(NodeList scope, string name) {
			// A null scope or empty name reports false without searching.
			if (scope == null || string.IsNullOrEmpty(name))
				return false;
			List<HtmlElement> elements = GetTagsWithSpecificName(scope, name);
			return (elements != null) && (elements.Count > 0);
		}

		public static bool ScopeHasHtmlElement(NodeList scope, HtmlElementType type) {
			if (scope == null)
				return false;
			List<HtmlElement> elements = GetTagsWithSpecificType(scope, type);
			return (elements != null) && (elements.Count > 0);
		}
	}
}
