/*
 * Static entry points that create a new CodeIssueTreeListBuilder for each call and forward every
 * argument to it, so no builder state carries over between calls. DisplayIssues returns without
 * doing anything when the list or the issue map is null. SyncIssuesForFile performs no check of
 * its own and relies on the null-issues check inside the instance method's action.
 */
using System.Collections.Generic;

using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.UserControls
{
    public class TreeListBuilder
    {
        public static void DisplayIssues(NodeCache nodeCache, TreeList list, Dictionary<SourceFile, List<CodeIssue>> issues,
            DisplayOptions displayOptions, ScopeOptions scopeOptions, IEnumerable<CodeIssueProvider> availableProviders)
        {
            if (list == null || issues == null)
                return;

            CodeIssueTreeListBuilder treeListBuilder = new CodeIssueTreeListBuilder();
            treeListBuilder.DisplayIssues(nodeCache, list, issues, displayOptions, scopeOptions, availableProviders);
        }      

        public static void SyncIssuesForFile(NodeCache nodeCache, TreeList list, SourceFile file, List<CodeIssue> issues,
            DisplayOptions displayOptions, ScopeOptions scopeOptions, IEnumerable<CodeIssueProvider> availableProviders)
        {
            // A new builder is created here as well. Any state lives in the passed NodeCache and
            // TreeList, not in the builder.
            CodeIssueTreeListBuilder treeListBuilder = new CodeIssueTreeListBuilder();
            treeListBuilder.SyncIssuesForFile(nodeCache, list, file, issues, displayOptions, scopeOptions, availableProviders);
        }
    }
}
