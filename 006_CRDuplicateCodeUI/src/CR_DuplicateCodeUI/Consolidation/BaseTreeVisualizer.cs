/*
 * Shared driver for the consolidation target trees. BuildTree clears the given tree list, lets the
 * subclass fill it through PopulateTree, then focuses and expands whatever node the subclass
 * stored in RecommendedNode. Subclasses supply the column caption, decide which selections count
 * as valid, and turn the focused node into a ConsolidationPosition. BuildTree must run first,
 * since it is the only place that sets TreeList.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using Refactor_Consolidation;

namespace CR_DuplicateCodeUI.Consolidation
{
    public abstract class BaseTreeVisualizer
    {
        private TreeList _TreeList;
        private TreeListNode _RecommendedNode;

        public void BuildTree(TreeList treeList)
        {
            _TreeList = treeList;
            // The update lock keeps the tree from redrawing for every appended node; the finally
            // block below always releases it, even if PopulateTree throws.
            treeList.BeginUpdate();
            treeList.ClearNodes();
            // Only the first column is captioned, so the tree list needs at least one column.
            treeList.Columns[0].Caption = ColumnName;

            try
            {
                PopulateTree(treeList);
                // Runs after PopulateTree so the recommended node exists as a node in this tree.
                SelectRecommendedNode(treeList);
            }
            finally
            {
                treeList.EndUpdate();
                treeList.Invalidate();
            }
        }

        private void SelectRecommendedNode(TreeList treeList)
        {
            if (RecommendedNode == null)
                return;

            treeList.SetFocusedNode(RecommendedNode);
            RecommendedNode.Selected = true;
            RecommendedNode.Expanded = true;
            // ExpandAll opens the recommended node's whole subtree as well as the node itself.
            RecommendedNode.ExpandAll();
        }

        /// <summary>
        /// Matches on the full name of the project that holds the original duplicated method.
        /// </summary>
        protected bool IsCurrentProject(string projectFullName, ConsolidationFileChangeResult consolidationResult)
        {
            return consolidationResult.OriginalBlockMethod.Project.FullName == projectFullName;
        }

        /// <summary>
        /// Stays null until BuildTree runs, so subclass GetPosition and IsValidSelectedNode must
        /// not be called before it.
        /// </summary>
        public TreeList TreeList
        {
            get { return _TreeList; }
        }

        protected TreeListNode RecommendedNode
        {
            get { return _RecommendedNode; }
            set { _RecommendedNode = value; }
        }
        
       public abstract ConsolidationPosition GetPosition();
        public abstract bool IsValidSelectedNode { get; }

        protected abstract void PopulateTree(TreeList treeList);
        protected abstract string ColumnName { get; }
    }
}
