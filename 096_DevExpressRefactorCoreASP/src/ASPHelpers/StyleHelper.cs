/*
 * Walks structural-parser node trees depth-first to gather CSS style rules, or the selectors
 * accepted by a search parameter, and then reads the declarations of a selector's rule as plain
 * strings. The searches recurse through each element's Nodes. The lookups chain: selector to
 * parent rule, rule to Properties, and Properties to a name-to-value dictionary. There is no
 * shared state, and a null argument makes each method return null or leave the collection
 * untouched.
 */
namespace DevExpress.Refactor.Core.ASP.ASPHelpers {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;

    public class StyleHelper {

        #region DOM Management

        /// <summary>
        /// Recursively collects the style rules in the node list.
        /// </summary>
        /// <param name="collection">The collection to collect the style rules in.</param>
        /// <param name="scope">The scope to search within.</param>
        public static void SearchStyleRules(List<CssStyleRule> collection, NodeList scope) {
            if (collection == null || scope == null) {
                return;
            }

            for (int i = 0; i < scope.Count; i++) {
                // Entries that are not LanguageElement instances are skipped without being
                // searched.
                LanguageElement currentNode = scope[i] as LanguageElement;
                if (currentNode != null) {
                    CssStyleRule sr = currentNode as CssStyleRule;
                    // A rule that is found is added without descending into it, so rules nested
                    // inside another rule are not collected; only non-rule elements are searched
                    // deeper.
                    if (sr != null) {
                        collection.Add(sr);
                    } else if (currentNode.Nodes.Count > 0) {
                        SearchStyleRules(collection, currentNode.Nodes);
                    }
                }
            }
        }

        /// <summary>
        /// Recursively seeks through the node list for the precise selector.
        /// </summary>
        /// <param name="collection">The collection to collect the selectors in.</param>
        /// <param name="scope">The scope to search within.</param>
        public static void SearchSelectors(List<CssSelector> collection, NodeList scope, CssSelectorsSearchParameter param) {
            if (collection == null || scope == null || param == null) {
                return;
            }

            for (int i = 0; i < scope.Count; i++) {
                LanguageElement currentNode = scope[i] as LanguageElement;
                if (currentNode != null) {
                    if (currentNode is CssSelector && param.Match((CssSelector)currentNode)) {
                        collection.Add((CssSelector)currentNode);
                    }

                    // Unlike SearchStyleRules, this also descends into matched selectors, so
                    // matches nested in a match are collected too, each parent before its
                    // descendants.
                    if (currentNode.Nodes.Count > 0) {
                        SearchSelectors(collection, currentNode.Nodes, param);
                    }
                }
            }
        }

        /// <summary>
        /// Seeks through the node list for the first selector matching the specified search parameters.
        /// </summary>
        /// <param name="scope">The scope to search within.</param>
        public static CssSelector SearchFirstSelectorSpecified(NodeList scope, CssSelectorsSearchParameter param) {
            if (scope == null || param == null) {
                return null;
            }

            for (int i = 0; i < scope.Count; i++) {
                LanguageElement currentNode = scope[i] as LanguageElement;
                if (currentNode != null) {
                    // A node is tested before its children, and its children before later
                    // siblings, so the first pre-order match wins.
                    if (currentNode is CssSelector && param.Match((CssSelector)currentNode)) {
                        return (CssSelector)currentNode;
                    }

                    if (currentNode.Nodes.Count > 0) {
                        CssSelector result = StyleHelper.SearchFirstSelectorSpecified(currentNode.Nodes, param);
                        // A null from a subtree means no match there, so the loop moves on to the
                        // next sibling.
                        if (result != null) {
                            return result;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// This returns null only for a null scope; a scope without rules gives an empty list.
        /// </summary>
        public List<CssStyleRule> GetListOfStyleRulesInScope(NodeList scope) {
            if (scope == null) {
                return null;
            }

            List<CssStyleRule> rules = new List<CssStyleRule>();
            SearchStyleRules(rules, scope);
            return rules;
        }

        public static CssStyleRule GetStyleRuleForSelector(CssSelector selector) {
            if (selector == null) {
                return null;
            }

            // A rule is found only when the selector's direct parent is a CssStyleRule; any other
            // parent gives null.
            return selector.Parent as CssStyleRule;
        }

        public static CssPropertyDeclarationCollection GetCssPropertiesForSelector(CssSelector selector) {
            if (selector == null) {
                return null;
            }

            CssStyleRule rule = StyleHelper.GetStyleRuleForSelector(selector);
            if (rule == null) {
                return null;
            }

            return rule.Properties;
        }

        public static Dictionary<string, string> GetCssPropertiesAsStringDictionary(CssPropertyDeclarationCollection properties) {
            if (properties == null) {
                return null;
            }

            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (CssPropertyDeclaration property in properties) {
                // Term names are joined with spaces and trimmed, so the terms 1px, solid and red
                // become "1px solid " plus "red " and then "1px solid red"; null terms are
                // skipped.
                string value = String.Empty;
                CssTermCollection terms = property.Values;
                if (terms != null) {
                    for (int i = 0; i < terms.Count; i++) {
                        CssTerm term = terms[i];
                        if (term != null) {
                            value += term.Name + " ";
                        }
                    }

                    // Properties whose Values is null are left out, and a repeated property name
                    // overwrites the earlier entry with the later value.
                    result[property.Name] = value.Trim();
                }
            }
            return result;
        }

        public static Dictionary<string, string> GetCssPropertiesForSelectorAsStringDictionary(CssSelector selector) {
            if (selector == null) {
                return null;
            }

            CssPropertyDeclarationCollection properties = StyleHelper.GetCssPropertiesForSelector(selector);
            // An empty declaration collection gives null here, while
            // GetCssPropertiesAsStringDictionary on its own would return an empty dictionary.
            if (properties == null || properties.Count <= 0) {
                return null;
            }

            return StyleHelper.GetCssPropertiesAsStringDictionary(properties);
        }



        #endregion

    }
}
