/*
 * Helpers for the template editor's tree list: finding a node's sibling collection and index,
 * reading its wrapper, and searching for text. SearchTreeFrom scans siblings from startAt,
 * descends into category nodes, and tests template nodes either by name or by the text of their
 * expansions and using clauses. In expansion searches it reports which expansion matched and
 * where. In Deep mode it returns that expansion's node rather than the template node.
 */
using System;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CR_Templates {
    public class TreeListUtils {

        private static bool ParentIsAParentOfAlternateExpansions(TreeListNode node) {
            if (node == null)
                return false;
            TreeListNode parentNode = node.ParentNode;
            if (parentNode == null)
                return false;
            // True when the parent is a template node rather than an expansion, meaning this node
            // is one of its alternate expansions.
            return TemplateWrapper.FromNode(parentNode).IsParentOfAlternateExpansions;
        }

        public static TreeListNodes GetNodeContainer(TreeListNode node) {
            if (node == null)
                throw new ArgumentNullException("node");
            if (node.ParentNode != null)
                return node.ParentNode.Nodes;
            // Root-level nodes have no parent and are held by the tree list itself.
            return node.TreeList.Nodes;
        }

        public static int GetNodeIndex(TreeListNode node) {
            if (node == null)
                throw new ArgumentNullException("node");
            return GetNodeContainer(node).IndexOf(node);
        }

        public static TreeListNode SearchTreeFrom(TreeListNodes nodes, int startAt, string searchText,
                string originalSearchText, bool exactMatch, SearchType searchType,
                out int childIndex, out int selStart) {
            childIndex = -1;
            selStart = -1;
            if (nodes == null)
                throw new ArgumentNullException("nodes");
            TreeListNode result = null;

            int firstValidChild = 0;
            // This is decided once, from the first node examined. If these are expansion nodes
            // under a template, items below startAt are skipped for every template in this loop,
            // so the search resumes after the current expansion.
            bool shouldCalcFirstValidChild = searchType == SearchType.Deep;
            for (int nodeIndex = startAt; nodeIndex < nodes.Count; nodeIndex++) {
                TreeListNode node = nodes[nodeIndex];
                TemplateWrapper wrapper = TemplateWrapper.FromNode(node);
                if(shouldCalcFirstValidChild) {
                    if(ParentIsAParentOfAlternateExpansions(node))
                        firstValidChild = startAt;
                    shouldCalcFirstValidChild = false;
                }
                if (wrapper.IsCategory) {
                    // A category is searched from its first child, and the recursive call's out
                    // values become this call's.
                    result = SearchTreeFrom(node.Nodes, 0, searchText, originalSearchText, exactMatch, searchType, out childIndex, out selStart);
                    if (result != null) {
                        break;
                    }
                }
                else {
                    bool found = false;
                    Template curTemplate = wrapper.Template;
                    if (searchType == SearchType.TemplateName) {
                        // Names are upper-cased while searchText is not, so the caller passes
                        // upper-case text. Example: "FOR" matches "foreach" as a prefix. Regex
                        // templates fall back to NameMatches on the original text, but only in
                        // non-exact mode.
                        if (exactMatch)
                            found = curTemplate.Name.ToUpper() == searchText;
                        else
                            found = curTemplate.Name.ToUpper().StartsWith(searchText);

                        if (found == false && exactMatch == false && curTemplate.MatchType == TemplateMatchType.Regex)
                            found = curTemplate.NameMatches(originalSearchText);

                    }
                    else {
                        found = false;
                        // Every other search type scans expansions. childIndex counts items, and
                        // selStart is where the match begins in the upper-cased expansion or using
                        // clause.
                        childIndex = 0;
                        foreach (TemplateData templateData in curTemplate.Items) {
                            if(childIndex >= firstValidChild) {
                                selStart = templateData.Expansion.ToUpper().IndexOf(searchText);
								found = selStart >= 0;
                                if (found)
                                    break;
                                if (templateData.UsingClause != null && templateData.UsingClause.Count > 0) {
                                    foreach (string usingClause in templateData.UsingClause) {
                                        selStart = usingClause.ToUpper().IndexOf(searchText);
                                        found = selStart >= 0;
                                        if (found)
                                            break;
                                    }
                                }
                                if (found) {
                                    break;
                                }
                            }
                            ++childIndex;
                        }
                        // When nothing matched, both out values are reset to -1.
                        if(found == false) {
                            childIndex = -1;
                            selStart = -1;
                        }
                    }

                    if (found) {
                        result = node;
                        break;
                    }
                }

            }
            // Deep mode maps a hit to a node: the child at childIndex under a template node, or,
            // when the result is itself an expansion node, its sibling at childIndex.
            if( (searchType == SearchType.Deep) && (childIndex >= 0) ) {
                if(result.HasChildren && ( childIndex < result.Nodes.Count )) {
                    return result.Nodes[childIndex];
                }
                else if(ParentIsAParentOfAlternateExpansions(result)) {
                    return result.ParentNode.Nodes[childIndex];
                }
            }
            return result;
        }


        public static TemplateWrapper GetTemplateWrapper(TreeListNode node) {
            if (node == null)
                return null;
            if (node.Tag == null)
                return null;
            return (TemplateWrapper)node.Tag;
        }

    }

}
