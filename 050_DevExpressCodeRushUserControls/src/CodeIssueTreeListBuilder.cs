/*
 * Turns a map of source files to code issues into tree-list nodes, each issue ending as a leaf
 * under an optional chain of project, file, namespace, type, member and provider nodes.
 * DisplayIssues rebuilds the whole tree, while SyncIssuesForFile replaces only one file's leaves.
 * Both wrap their work in an action passed to DisplayNodes. The shared NodeCache records every
 * leaf under the file's proxy, and the sync path reads and clears those records to find the stale
 * nodes.
 */
using System.Collections;
using System.Collections.Generic;

using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.UserControls
{
    public class CodeIssueTreeListBuilder : TreeListBuilderBase
    {
        private INamespaceElement GetParentNamespace(CodeIssue issue)
        {
            return null;
        }

        private ITypeElement GetParentType(CodeIssue issue)
        {
            return null;
        }

        private IMemberElement GetParentMember(CodeIssue issue)
        {
            return null;
        }

        private TreeListNode AddIssueReference(TreeList list, TreeListNode parentNode, LineReaderBase lineReader, SourceFile file, CodeIssue issue)
        {
            if (list == null || lineReader == null || issue == null)
                return null;

            INodeInfo nodeInfo = IssueNodeInfo.Create(lineReader, file, issue);
            return AddNode(list, parentNode, nodeInfo);
        }

        /// <summary>
        /// Issues without a provider get no provider node and return null, and the caller then
        /// keeps the previous parent for the following leaf.
        /// </summary>
        private TreeListNode AddIssueProvider(NodeCache nodeCache, TreeList list, TreeListNode parentNode, CodeIssue issue)
        {
            if (issue == null || issue.Provider == null)
                return null;

            CodeIssueProvider provider = issue.Provider;
            return AddParentElement(nodeCache, list, parentNode, provider, obj => IssueProviderNodeInfo.Create(issue));
        }

        /// <summary>
        /// Overload for code elements: the factory passed on builds an ElementNodeInfo for the
        /// element.
        /// </summary>
        private TreeListNode AddParentElement(NodeCache nodeCache, TreeList list, TreeListNode parentNode, IElement element)
        {
            return AddParentElement(nodeCache, list, parentNode, element, obj => ElementNodeInfo.Create(element));
        }

        /// <summary>
        /// Walks down the enabled levels in a fixed order (project, file, namespace, type, member,
        /// provider) and feeds each new node back in as the parent of the next, so a level whose
        /// flag is clear is skipped. With only ShowProjectNodes and ShowFileNodes set, the project
        /// node starts at the root (displayNode is null), the file node goes under it, and the
        /// issue leaf goes under the file. With no flags set, the leaf is added at the root.
        /// Returns the leaf, or null when AddIssueReference adds nothing.
        /// </summary>
        private TreeListNode AddIssueToList(NodeCache nodeCache, TreeList list, SourceFile sourceFile, LineReaderBase lineReader, CodeIssue issue, DisplayOptions options)
        {
            if (list == null || sourceFile == null || issue == null)
                return null;

            bool needProjects = OptionUtils.DisplayOptionIsSet(options, DisplayOptions.ShowProjectNodes);
            bool needNamespaces = OptionUtils.DisplayOptionIsSet(options, DisplayOptions.ShowNamespaceNodes);
            bool needClasses = OptionUtils.DisplayOptionIsSet(options, DisplayOptions.ShowClassNodes);
            bool needMembers = OptionUtils.DisplayOptionIsSet(options, DisplayOptions.ShowMemberNodes);
            bool needFiles = OptionUtils.DisplayOptionIsSet(options, DisplayOptions.ShowFileNodes);
            bool needIssueTypes = OptionUtils.DisplayOptionIsSet(options, DisplayOptions.ShowIssueTypes);

            TreeListNode displayNode = null;

            if (sourceFile != null)
            {
                // A project that is not a ProjectElement gets no project node, and the file node
                // then starts at the root.
                ProjectElement projectElement = sourceFile.Project as ProjectElement;
                if (needProjects && projectElement != null)
                    displayNode = AddParentElement(nodeCache, list, displayNode, projectElement);

                if (needFiles)
                    displayNode = AddParentElement(nodeCache, list, displayNode, sourceFile);
            }

            if (needNamespaces)
            {
                INamespaceElement namespaceElement = GetParentNamespace(issue);
                if (namespaceElement != null)
                    displayNode = AddParentElement(nodeCache, list, displayNode, namespaceElement);
            }

            if (needClasses)
            {
                ITypeElement type = GetParentType(issue);
                if (type != null)
                    displayNode = AddParentElement(nodeCache, list, displayNode, type);
            }

            if (needMembers)
            {
                IMemberElement member = GetParentMember(issue);
                if (member != null)
                    displayNode = AddParentElement(nodeCache, list, displayNode, member);
            }

            // A null result here keeps the current parent, so the leaf is then added under the
            // member or file node rather than at the root.
            if (needIssueTypes)
            {
                TreeListNode providerNode = AddIssueProvider(nodeCache, list, displayNode, issue);
                if (providerNode != null)
                    displayNode = providerNode;
            }

            // The leaf replaces displayNode, so the caller receives the issue node itself rather
            // than its parent.
            displayNode = AddIssueReference(list, displayNode, lineReader, sourceFile, issue);

            return displayNode;
        }

        /// <summary>
        /// A null provider list means no provider filter, so every non-null issue passes.
        /// </summary>
        private bool AcceptCodeIssue(CodeIssue issue, IEnumerable<CodeIssueProvider> availableProviders)
        {
            if (issue == null)
                return false;

            if (availableProviders == null)
                return true;

            return Contains<CodeIssueProvider>(availableProviders, issue.Provider);
        }

        /// <summary>
        /// The proxy and line reader are fetched once per file and shared by all of its issues.
        /// Leaves are recorded under the proxy, the same key SyncIssuesForFile later uses to look
        /// them up. Issues rejected by AcceptCodeIssue, and issues for which no leaf is created,
        /// are not recorded.
        /// </summary>
        private void AddIssuesToList(NodeCache nodeCache, TreeList list, DisplayOptions displayOptions, IEnumerable<CodeIssueProvider> availableProviders, SourceFile file, List<CodeIssue> issuesInFile)
        {
            SourceFile sourceFile = SourceModelUtils.GetSourceFileProxy(file);
            LineReaderBase lineReader = GetLineReader(sourceFile);

            foreach (CodeIssue issue in issuesInFile)
            {
                if (!AcceptCodeIssue(issue, availableProviders))
                    continue;
                TreeListNode lastNode = AddIssueToList(nodeCache, list, sourceFile, lineReader, issue, displayOptions);
                if (lastNode != null)
                    nodeCache.AddLeafNode(sourceFile, lastNode);
            }
        }

        /// <summary>
        /// Full rebuild: the cache and the list are both cleared before any file is added, so
        /// leaves from an earlier call are not carried over. Files outside the scope and files
        /// whose issue list is null are skipped.
        /// </summary>
        public void DisplayIssues(NodeCache nodeCache, TreeList list, Dictionary<SourceFile, List<CodeIssue>> issues,
            DisplayOptions displayOptions, ScopeOptions scopeOptions, IEnumerable<CodeIssueProvider> availableProviders)
        {
            if (issues == null)
                return;

            TreeListBuilderAction action = delegate()
            {
                nodeCache.Clear();
                list.ClearNodes();

                foreach (SourceFile file in issues.Keys)
                {
                    if (!FilterByScope(file, scopeOptions))
                        continue;
                    List<CodeIssue> issuesInFile = issues[file];
                    if (issuesInFile == null)
                        continue;
                    AddIssuesToList(nodeCache, list, displayOptions, availableProviders, file, issuesInFile);
                }
            };

            DisplayNodes(list, action);
        }

        /// <summary>
        /// Refreshes one file in place. The old leaves are read from the cache before
        /// ClearLeafNodes, because AddIssuesToList then records the new leaves in that same cache
        /// entry. Clearing afterwards would drop the new leaves. The old nodes are removed from the
        /// tree only after the new ones exist. A file outside the scope or a null issue list leaves
        /// the tree untouched.
        /// </summary>
        public void SyncIssuesForFile(NodeCache nodeCache, TreeList list, SourceFile file, List<CodeIssue> issues,
            DisplayOptions displayOptions, ScopeOptions scopeOptions, IEnumerable<CodeIssueProvider> availableProviders)
        {
            TreeListBuilderAction action = delegate()
            {
                if (!FilterByScope(file, scopeOptions))
                    return;
                if (issues == null)
                    return;

                // The proxy must match the key AddIssuesToList uses in AddLeafNode, or
                // GetLeafNodes would find nothing to clear.
                SourceFile sourceFile = SourceModelUtils.GetSourceFileProxy(file);
                ArrayList leafNodesForClear = nodeCache.GetLeafNodes(sourceFile);
                nodeCache.ClearLeafNodes(sourceFile);    
                AddIssuesToList(nodeCache, list, displayOptions, availableProviders, file, issues);
                RemoveNodesFromTreeList(nodeCache, list, leafNodesForClear);
            };

            DisplayNodes(list, action, false);
        }
    }
}
