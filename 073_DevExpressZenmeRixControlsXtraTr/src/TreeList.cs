/*
 * Computes footer and group summaries, counts nodes, moves the focus, expands and collapses nodes,
 * and maps nodes to and from visible row indexes for the tree list control. Most tree walks are
 * handed to nodesIterator as an operation object that accumulates a count or result, which the
 * caller reads back once the walk ends. Expand and collapse run between BeginUpdate and EndUpdate
 * with lockExpandCollapse raised, reset the cached row count, and then recompute the focused row
 * index from the focused node, because expansion shifts row indexes. Visible indexes are found by
 * summing the rows of earlier siblings and ancestors, and a node is found from an index through
 * LocateNode. The factory methods build the painter, view info, handler, columns, printer and
 * options objects, and most of them are virtual, so a derived control can supply its own.
 */
using System;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.Persistent;
using DevExpress.ZenmeRix.Controls.Utils.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Data;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Printing;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Painter;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraTreeList.StyleFormatConditions;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.Operations;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Blending;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Handler;
using DevExpress.ZenmeRix.Controls.Native;
using DevExpress.ZenmeRix.Controls.Printing.Native;
using DevExpress.ZenmeRix.Controls.Printing.BaseInternal;
using DevExpress.ZenmeRix.Controls.XtraPrinting;
using DevExpress.ZenmeRix.Controls.Skins;
using DevExpress.ZenmeRix.Controls.XtraEditors.Serializing;
using DevExpress.ZenmeRix.Controls.Accessibility;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Internal;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Localization;
using DevExpress.ZenmeRix.Controls.Utils.Menu;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Menu;
using DevExpress.ZenmeRix.Controls.XtraEditors;



namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
    public partial class TreeList : 
        DevExpress.ZenmeRix.Controls.XtraEditors.Container.EditorContainer, 
        IPrintable, IBasePrintable, DevExpress.ZenmeRix.Controls.Utils.Serializing.IXtraSerializable, INavigatableControl, 
        IToolTipControlClient, IAppearanceOwner, DevExpress.ZenmeRix.Controls.LookAndFeel.ISupportLookAndFeel,
        IDXManagerPopupMenu, IAccessibleGrid, DevExpress.ZenmeRix.Controls.Utils.Serializing.IXtraSerializableLayout,
        DevExpress.ZenmeRix.Controls.Utils.Drawing.Animation.ISupportXtraAnimation, DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers.IEvaluatorDataAccess, DevExpress.ZenmeRix.Controls.Utils.Serializing.IXtraSerializableLayoutEx, DevExpress.ZenmeRix.Controls.Utils.Serializing.ISupportXtraSerializer, 
        DevExpress.ZenmeRix.Controls.Utils.Gesture.IGestureClient, IServiceProvider, IStringImageProvider {
        /// <summary>
        /// Applies the column's SummaryFooter kind to the root Nodes; allNodes is passed as the
        /// recursive flag, so descendants are included only when it is true. A null column gives
        /// null.
        /// </summary>
        public object GetSummaryValue(TreeListColumn column, bool allNodes) {
            if(column == null) return null;
            return GetSummaryValueCore(Nodes, column, column.SummaryFooter, allNodes);
        }
        /// <summary>
        /// Applies the column's RowFooterSummary kind to one collection and never recursively. A
        /// null collection falls back to the root Nodes.
        /// </summary>
        public object GetGroupSummaryValue(TreeListColumn column, TreeListNodes nodes) {
            if(column == null) return null;
            if(nodes == null) nodes = Nodes;
            return GetSummaryValueCore(nodes, column, column.RowFooterSummary, false);
        }

        /// <summary>
        /// Count is answered directly: the recursive form runs a visible full count through the
        /// iterator, and the other form asks the filter helper how many nodes of this collection
        /// are visible. Sum, Min, Max and Average each build a summary operation and run it locally
        /// over nodes. Custom defers to an event. Any other kind leaves operation null, and the
        /// method returns null.
        /// </summary>
        protected internal virtual object GetSummaryValueCore(TreeListNodes nodes, TreeListColumn col, SummaryItemType item, bool recursively) {
            if(nodes == null || col == null) return null;
            TreeListOperationCalcSummary operation = null;
            switch(item) {
                case SummaryItemType.Count:
                    if(recursively) {
                        TreeListOperationVisibleFullCount operationCount = new TreeListOperationVisibleFullCount(nodes);
                        nodesIterator.DoOperation(operationCount);
                        return operationCount.Count;
                    }
                    return TreeListFilterHelper.GetVisibleNodeCount(nodes);
                case SummaryItemType.Sum:
                    operation = new TreeListOperationCalcSummarySum(col, item, recursively);
                    break;
                case SummaryItemType.Min:
                case SummaryItemType.Max:
                    operation = new TreeListOperationCalcSummaryMinMax(col, item, recursively);
                    break;
                case SummaryItemType.Average:
                    operation = new TreeListOperationCalcSummaryAverage(col, item, recursively);
                    break;
                case SummaryItemType.Custom:
                    object result = null;
                    // result starts as null and stays null unless a handler assigns it through the
                    // ref argument.
                    RaiseGetCustomSummaryValue(nodes, col, ref result);
                    return result;
            }
            if(operation != null) {
                nodesIterator.DoLocalOperation(operation, nodes);
                return operation.Result;
            }
            return null;
        }
        /// <summary>
        /// Estimates how many row heights the group footers between two visible indexes take up. It
        /// returns 0 unless row footer summaries are shown, the range runs forward, and the start
        /// index is not -1.
        /// </summary>
        protected int GetRowsAsFootersCount(int indexFrom, int indexTo) {
            int footerSpace = 0;
            if(OptionsView.ShowRowFooterSummary)
                if(indexFrom < indexTo && indexFrom != -1) {
                    TreeListNode from = GetNodeByVisibleIndex(indexFrom);
                    TreeListNode to = GetNodeByVisibleIndex(indexTo);
                    int visibleParentNodesCount = GetVisibleParentNodesCount(from, to);
                    // The footer height is converted to whole rows with Convert.ToInt32, which
                    // rounds half to even: footer 30 and row 20 give 1.5, which becomes 2, so
                    // three expanded parents add 6 rows.
                    footerSpace = visibleParentNodesCount * Convert.ToInt32((float)viewInfo.RC.GroupFooterHeight / (float)viewInfo.RowHeight);
                }
            return footerSpace;
        }
        /// <summary>
        /// Counts the expanded parent nodes between from and to, working from their root ancestors.
        /// It returns 0 when from's root comes after to's root in Nodes, or when from's root is not
        /// in Nodes. Root nodes are scanned from to's root back to from's root.
        /// </summary>
        protected int GetVisibleParentNodesCount(TreeListNode from, TreeListNode to) {
            TreeListNode fromTopNode = from.RootNode;
            TreeListNode toTopNode = to.RootNode;
            int fromTopNodeOwnerIndex = Nodes.IndexOf(fromTopNode);
            int toTopNodeOwnerIndex = Nodes.IndexOf(toTopNode);
            if(fromTopNodeOwnerIndex > toTopNodeOwnerIndex || fromTopNodeOwnerIndex == -1) return 0;
            TreeListOperationGroupNodesCount op = new TreeListOperationGroupNodesCount();
            for(int i = toTopNodeOwnerIndex; i >= fromTopNodeOwnerIndex; i--) {
                TreeListNode cNode = Nodes[i];
                if(cNode == fromTopNode || cNode == toTopNode) {
                    // When both nodes share one root, the result is the number of parents counted
                    // before to, minus the number counted before from. The method returns on this
                    // first match.
                    if(fromTopNode == toTopNode) {
                        TreeListOperationGroupNodesCount op1 = new TreeListOperationGroupNodesCount();
                        GetTopParents(fromTopNode, from, op1);
                        int subNodesCount = op1.Count;
                        op1.Count = 0;
                        GetTopParents(toTopNode, to, op1);
                        return op1.Count - subNodesCount;
                    }
                    if(cNode == fromTopNode) {
                        TreeListOperationGroupNodesCount op1 = new TreeListOperationGroupNodesCount();
                        GetTopParents(cNode, from, op1);
                        int subNodesCount = op1.Count;
                        // The count restarts at 1 when the root is expanded, so the root counts
                        // itself. Its whole subtree is then added, and subtracting the part before
                        // from leaves only the parents from from onward.
                        op1.Count = cNode.Expanded ? 1 : 0;
                        nodesIterator.DoLocalOperation(op1, cNode.Nodes);
                        op.Count += op1.Count - subNodesCount;
                    }
                    if(cNode == toTopNode) {
                        // For to's root, only the parents that come before to are added to the
                        // running total.
                        GetTopParents(cNode, to, op);
                    }
                }
                else {
                    // Roots strictly between the two bounds count in full: the group operation
                    // over their children, plus one for the root itself, and only when they are
                    // expanded and have children.
                    if(cNode.HasChildren && cNode.Expanded) {
                        nodesIterator.DoLocalOperation(op, cNode.Nodes);
                        op.Count++;
                    }
                }
            }
            return op.Count;
        }
        /// <summary>
        /// Works upward one level at a time from from. At each level it visits the siblings before
        /// the current node, and each expanded sibling with children adds its subtree count plus
        /// one. The walk stops once it reaches rootNode or null, so rootNode's own siblings are
        /// never visited. Example: for the third child of root R whose second sibling is expanded,
        /// the count grows by that sibling's subtree plus one, and the walk then stops at R.
        /// </summary>
        private void GetTopParents(TreeListNode rootNode, TreeListNode from, TreeListOperationGroupNodesCount op) {
            if(rootNode == from || from == null) return;
            int lastIndex = from.owner.IndexOf(from);
            for(int i = 0; i < lastIndex; i++) {
                TreeListNode node = from.owner[i];
                if(node.HasChildren && node.Expanded) {
                    nodesIterator.DoLocalOperation(op, node.Nodes);
                    op.Count++;
                }
            }
            from = from.ParentNode;
            GetTopParents(rootNode, from, op);
        }

        /// <summary>
        /// A CreateCustomNode handler may supply the node. Otherwise a plain TreeListNode is built
        /// from the id and owner, and tag reaches only the event arguments.
        /// </summary>
        protected internal virtual TreeListNode CreateNode(int nodeID, TreeListNodes owner, object tag) {
            CreateCustomNodeEventArgs e = new CreateCustomNodeEventArgs(nodeID, owner, tag);
            RaiseCreateCustomNode(e);
            if(e.Node != null) return e.Node;
            return new TreeListNode(nodeID, owner);
        }

        /// <summary>
        /// Builds the iterator that the nodesIterator walks in this file run on.
        /// </summary>
        protected virtual TreeListNodesIterator CreateNodesIterator() {
            return new TreeListNodesIterator(this, true);
        }

        /// <summary>
        /// Not virtual, so the painter always receives the paint link from CreatePaintLink, even
        /// when CreatePainter is overridden.
        /// </summary>
        TreeListPainter CreatePainterCore() {
            TreeListPainter painter = CreatePainter();
            painter.PaintLink = CreatePaintLink();
            return painter;
        }
        protected virtual PaintLink CreatePaintLink() {
            return new PaintLink(this);
        }
        protected virtual DevExpress.ZenmeRix.Controls.XtraTreeList.Painter.TreeListPainter CreatePainter() {
            return new DevExpress.ZenmeRix.Controls.XtraTreeList.Painter.TreeListPainter();
        }
        protected virtual DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo.TreeListViewInfo CreateViewInfo() {
            return new DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo.TreeListViewInfo(this);
        }
        protected virtual TreeListHandler CreateHandler() {
            return new TreeListHandler(this);
        }
        protected virtual TreeListColumnCollection CreateColumns() {
            return new TreeListColumnCollection(this);
        }
        /// <summary>
        /// Replaces the base container's helper with one that belongs to the tree list.
        /// </summary>
        protected override DevExpress.ZenmeRix.Controls.XtraEditors.Container.EditorContainerHelper CreateHelper() {
            return new TreeListContainerHelper(this);
        }
        protected virtual TreeListPrinter CreatePrinter() {
            return new TreeListPrinter(this);
        }
        protected virtual TreeListOptionsView CreateOptionsView() {
            return new TreeListOptionsView();
        }
        protected virtual TreeListOptionsBehavior CreateOptionsBehavior() {
            return new TreeListOptionsBehavior();
        }
        protected virtual TreeListOptionsPrint CreateOptionsPrint() {
            return new TreeListOptionsPrint();
        }
        protected virtual TreeListOptionsSelection CreateOptionsSelection() {
            return new TreeListOptionsSelection();
        }

        protected virtual TreeListOptionsMenu CreateOptionsMenu() {
            return new TreeListOptionsMenu();
        }
        protected virtual OptionsLayoutTreeList CreateOptionsLayout() {
            return new OptionsLayoutTreeList();
        }
        protected virtual TreeListOptionsFilter CreateOptionsFilter() {
            return new TreeListOptionsFilter();
        }

        /// <summary>
        /// Selection changes go straight to the handler, which reacts to them.
        /// </summary>
        protected internal virtual void OnSelectionChanged() {
            Handler.OnSelectionChanged();
        }
        /// <summary>
        /// The cached top visible node is cleared if it was the removed node. If the focused node
        /// was removed, the row index is set to -1 (only while nodes remain) before the focus moves
        /// to the replacement node.
        /// </summary>
        private void CheckCachedNodeRemoved(TreeListNode nodeRemoved, TreeListNode node) {
            if(topVisibleNode == nodeRemoved) NullTopVisibleNode();
            if(FocusedNode == null) return;
            if(FocusedNode == nodeRemoved) {
                if(AllNodesCount > 0) SetFocusedRowIndexCore(-1);
                FocusedNode = node;
            }
        }

        /// <summary>
        /// Picks the focus that follows a removal: the next sibling, else the previous sibling,
        /// else the parent. For the last of three siblings it picks index 1; for an only root child
        /// it picks the parent, which is null.
        /// </summary>
        TreeListNode GetNewFocusedNodeOnRemove(TreeListNode nodeToRemove) {
            int removeIndex = nodeToRemove.owner.IndexOf(nodeToRemove);
            int count = nodeToRemove.owner.Count;
            if(removeIndex < count - 1) return nodeToRemove.owner[removeIndex + 1];
            else if(removeIndex > 0) return nodeToRemove.owner[removeIndex - 1];
            else return nodeToRemove.ParentNode;
        }

        /// <summary>
        /// True only when the argument is null.
        /// </summary>
        bool IsDeletingFocusedNode(TreeListNode nodeToRemove) {
            return nodeToRemove == null;
        }

        /// <summary>
        /// Keeps the data Position valid for a list that shrinks by one record. When the focused
        /// record goes, Position moves to the replacement node's Id, or to -1 when there is none,
        /// and stays put when that Id is at or past the last index. Otherwise a Position on the
        /// last record steps back: with a count of 5 it goes from 4 to 3, and with a count of 1 it
        /// becomes -1.
        /// </summary>
        internal void CheckCurrencyManagerPosition(bool focused, int nodeID) {
            if(focused) {
                TreeListNode newFocused = GetNewFocusedNodeOnRemove(FocusedNode);
                if(newFocused == null) Position = -1;
                else if(newFocused.Id < Data.DataList.Count - 1) Position = newFocused.Id;
            }
            else {
                if(Position == Data.DataList.Count - 1) Position = Math.Max(-1, Data.DataList.Count - 2);
            }
        }

        internal void CheckFocusedNode() {
            CheckFocusedNode(FocusedNode);
        }

        /// <summary>
        /// Always clears the cached top visible node. Only when node is still the focused node does
        /// it recompute the focused row index and expand the node's ancestors.
        /// </summary>
        void CheckFocusedNode(TreeListNode node) {
            NullTopVisibleNode();
            if(FocusedNode == node) {
                SetFocusedRowIndexCore(GetVisibleIndexByNode(node));
                ExpandToRoot(node);
            }
        }

        /// <summary>
        /// Shifts node Ids from indexFrom by step across the whole tree, then hands the same
        /// operation to CloneInfoList so its Ids stay in step. allowHasChildren is turned off only
        /// for this walk.
        /// </summary>
        internal void SynchronizeNodesID(int indexFrom, int step) {
            TreeListOperationSynchronizeID op = new TreeListOperationSynchronizeNodesID(indexFrom, step);
            nodesIterator.allowHasChildren = false;
            nodesIterator.DoOperation(op);
            nodesIterator.allowHasChildren = true;
            CloneInfoList.SynchronizeID(op);
        }

        /// <summary>
        /// Returns null when there are no root nodes, and RestoreNodesData does nothing for that
        /// null.
        /// </summary>
        protected virtual Hashtable SaveNodesData() {
            if(Nodes.Count == 0) return null;
            TreeListOperationSaveNodesData operation = new TreeListOperationSaveNodesData();
            nodesIterator.DoOperation(operation);
            return operation.NodesData;
        }

        protected virtual void RestoreNodesData(Hashtable nodesData) {
            if(nodesData == null) return;
            TreeListOperationRestoreNodesData op = new TreeListOperationRestoreNodesData(nodesData);
            nodesIterator.DoOperation(op);
        }

        /// <summary>
        /// The row count comes from a plain count operation over Nodes. CalcAllNodesCount differs
        /// only in using the full count variant.
        /// </summary>
        int CalcRowCount() {
            TreeListOperationCount operation = new TreeListOperationCount(Nodes);
            nodesIterator.DoOperation(operation);
            return operation.Count;
        }

        int CalcAllNodesCount() {
            TreeListOperationCount operation = new TreeListOperationFullCount(Nodes);
            nodesIterator.DoOperation(operation);
            return operation.Count;
        }

        /// <summary>
        /// parent must not be null; the count is limited to the subtree of parent's children.
        /// </summary>
        int CalcNodesCountWithParent(TreeListNode parent) {
            TreeListOperationCountWithParent operation = new TreeListOperationCountWithParent(parent.Nodes);
            nodesIterator.DoLocalOperation(operation, parent.Nodes);
            return operation.Count;
        }

        protected internal bool IsFocusedNodeDataModified { get { return isFocusedNodeDataModified; } }

        #region Actions
        /// <summary>
        /// Deletion is handled by the root nodes collection.
        /// </summary>
        public void DeleteSelectedNodes() {
            nodes.DeleteSelectedNodes();
        }

        /// <summary>
        /// Focuses row 0 and returns its node, or returns null when there are no rows.
        /// </summary>
        public virtual TreeListNode MoveFirst() {
            if(RowCount > 0) {
                FocusedRowIndex = 0;
                return FocusedNode;
            }
            return null;
        }
        /// <summary>
        /// Moves up one visible row. If the focus did not change (already at the top) or the new
        /// row is a leaf or the old node's parent, that row is the answer. Otherwise the row above
        /// is a collapsed sibling subtree: ExpandToLast opens it down to its deepest last node, and
        /// the focused index grows by the rows added. Example: moving from row 5 to a collapsed
        /// sibling at row 4 that opens 3 rows gives row 7.
        /// </summary>
        public virtual TreeListNode MovePrev() {
            TreeListNode result = null;
            if(FocusedNode != null) {
                result = FocusedNode;
                TreeListNode fn = MovePrevVisible();
                if(result == fn) return result;
                if(fn == null || !fn.HasChildren || fn == result.ParentNode) return fn;
                int count = RowCount;
                result = ExpandToLast(fn.Nodes);
                FocusedRowIndex += (RowCount - count);
            }
            return result;
        }
        public virtual TreeListNode MovePrevVisible() {
            if(RowCount > 0) {
                FocusedRowIndex = Math.Max(0, FocusedRowIndex - 1);
                return FocusedNode;
            }
            return null;
        }
        /// <summary>
        /// A collapsed focused node with children is expanded first, so the next row is its first
        /// child. RowCount is set to -1 after the expansion and before the move.
        /// </summary>
        public virtual TreeListNode MoveNext() {
            TreeListNode result = null;
            if(FocusedNode != null) {
                result = FocusedNode;
                if(result.HasChildren && !result.Expanded) {
                    result.Expanded = true;
                    RowCount = -1;
                }
                result = MoveNextVisible();
            }
            return result;
        }
        /// <summary>
        /// Only adds one to FocusedRowIndex; any clamping at the end is left to the FocusedRowIndex
        /// setter.
        /// </summary>
        public virtual TreeListNode MoveNextVisible() {
            if(RowCount > 0) {
                FocusedRowIndex += 1;
                return FocusedNode;
            }
            return null;
        }
        /// <summary>
        /// Unlike MoveLastVisible, this opens the path to the deepest last node before focusing the
        /// final row. With no rows at all it sets the index to -1.
        /// </summary>
        public virtual TreeListNode MoveLast() {
            TreeListNode res = ExpandToLast(Nodes);
            FocusedRowIndex = RowCount - 1;
            return res;
        }
        public virtual TreeListNode MoveLastVisible() {
            if(RowCount > 0) {
                FocusedRowIndex = RowCount - 1;
                return FocusedNode;
            }
            return null;
        }

        /// <summary>
        /// Expands the collection's parent, then follows the last child downward, expanding each
        /// node that has children until it reaches a leaf, and returns that leaf. An empty
        /// collection returns null. The row count is reset inside the update block so the new rows
        /// are counted.
        /// </summary>
        protected internal TreeListNode ExpandToLast(TreeListNodes nodes) {
            TreeListNode res = null;
            BeginUpdate();
            try {
                if(nodes.ParentNode != null) nodes.ParentNode.Expanded = true;
                if(nodes.Count > 0) {
                    res = nodes[nodes.Count - 1];
                    TreeListNode cNode = res;
                    while(cNode != null) {
                        if(cNode.HasChildren) {
                            cNode.Expanded = true;
                            res = cNode.Nodes.LastNode;
                            cNode = res;
                        } else cNode = null;
                    }
                }
                ResetRowCount();
            } finally {
                EndUpdate();
            }
            return res;
        }

        [Browsable(false), Obsolete("You must use the ExpandAll method instead"), EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FullExpand(){
            ExpandAll();
        }
        /// <summary>
        /// Forces a data load first when CanForceLoadNodes allows it. One expand operation then
        /// covers the whole tree, and ExecuteExpandAction keeps the current top row in view.
        /// Warning 612 (use of an obsolete member) is silenced only around the delegate.
        /// </summary>
        public virtual void ExpandAll() {
            if(CanForceLoadNodes) UpdateDataSource(true);
            if(this.Nodes.Count > 0) {
                Utils.Action0 action = null;
                var expand = new TreeListOperationCollapseExpand(true);
                BeginUpdate();
                lockExpandCollapse++;
                try {
                    ResetRowCount();
#pragma warning disable 612
                    if(action == null) action = delegate() {
#pragma warning restore 612
                        nodesIterator.DoOperation(expand);
                    };
                    ExecuteExpandAction(action, Nodes.FirstNode);
                    SetFocusedRowIndexCore(GetVisibleIndexByNode(FocusedNode));
                }
                finally {
                    lockExpandCollapse--;
                    EndUpdate();
                }
            }
        }
        /// <summary>
        /// When node lies above the current top row, the visible rows from node to the top node are
        /// counted before and after the action, and any growth is added to TopVisibleNodeIndex so
        /// the same row stays on top. Example: top index 10 and node at 2, with 8 rows before and
        /// 20 after, gives a top index of 22. Otherwise the action simply runs.
        /// </summary>
        internal void ExecuteExpandAction(Utils.Action0 action, TreeListNode node) {
            if(TopVisibleNodeIndex > 0 && GetVisibleIndexByNode(node) < TopVisibleNodeIndex) {
                int prevNodesCount = CalcVisibleNodeCount(node, TopVisibleNode);
                action();
                if(prevNodesCount > -1) {
                    int count = CalcVisibleNodeCount(node, TopVisibleNode) - prevNodesCount;
                    if(count > 0) TopVisibleNodeIndex += count;
                }
            }
            else {
                action();
            }
        }

        /// <summary>
        /// Counts the visible rows from fromNode to toNode through the NodesIterator property.
        /// </summary>
        int CalcVisibleNodeCount(TreeListNode fromNode, TreeListNode toNode) {
            TreeListOperationCountVisible operation = new TreeListOperationCountVisible();
            NodesIterator.DoVisibleNodesOperation(operation, fromNode, toNode);
            return operation.Count;
        }

        [Browsable(false), Obsolete("You must use the CollapseAll method instead"), EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FullCollapse() {
            CollapseAll();
        }
        /// <summary>
        /// After everything collapses, the focused node's root is the only visible ancestor, so the
        /// focus moves there. Because root nodes are then the only rows, the root's position in
        /// Nodes serves as its row index. The view scrolls to the top first. FocusedNodeChanged is
        /// raised after EndUpdate, and only when the focus moved to a different node.
        /// </summary>
        public virtual void CollapseAll() {
            if(this.Nodes.Count > 0) {
                TreeListNode oldValue = FocusedNode, newValue = oldValue == null ? null : oldValue.RootNode;
                TreeListOperationCollapseExpand op = new TreeListOperationCollapseExpand(false);
                BeginUpdate();
                lockExpandCollapse++;
                try {
                    ResetRowCount();
                    SetTopVisibleNodeIndexCore(0);
                    nodesIterator.DoOperation(op);
                    FocusedRowIndex = this.Nodes.IndexOf(newValue);
                }
                finally {
                    lockExpandCollapse--;
                    EndUpdate();
                }
                if(newValue != oldValue) RaiseFocusedNodeChanged(oldValue, newValue);
            }
        }

        [Browsable(false), Obsolete("You must use the node.ExpandAll method instead"), EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public virtual void FullExpandNode(TreeListNode node) {
            node.ExpandAll();
        }

        /// <summary>
        /// A null node expands the whole tree, and a node without children is left alone. Otherwise
        /// only the node's subtree is expanded, anchored by ExecuteExpandAction at the node so the
        /// top row holds, and the focused index is then recomputed.
        /// </summary>
        protected internal virtual void InternalFullExpandNode(TreeListNode node) {
            Utils.Action0 action;
            if(node == null) {
                ExpandAll();
                return;
            }
            else {
                if(!node.HasChildren) return;
                TreeListOperationCollapseExpand expand = new TreeListOperationCollapseExpand(true);
                BeginUpdate();
                lockExpandCollapse++;
                try {
                    ResetRowCount();
                    action = new Utils.Action0(delegate {
                        nodesIterator.DoOperation(expand, node);
                    });
                    ExecuteExpandAction(action, node);
                    SetFocusedRowIndexCore(GetVisibleIndexByNode(FocusedNode));
                }
                finally {
                    lockExpandCollapse--;
                    EndUpdate();
                }
            }
        }
        /// <summary>
        /// Returns the current index unchanged for the already focused node or for a node from
        /// another tree list. Otherwise the node is made visible and its row is focused; a null
        /// node leads to an index of -1.
        /// </summary>
        public virtual int SetFocusedNode(TreeListNode node) {
            if(node == focusedNode) return FocusedRowIndex;
            if(node != null && node.TreeList != this) return FocusedRowIndex;
            int visibleIndex = MakeNodeVisible(node);
            FocusedRowIndex = visibleIndex;
            return visibleIndex;
        }

        /// <summary>
        /// Stores the focused node field directly, without a row index update, scrolling or events.
        /// Nodes from another tree list are ignored, while null is accepted.
        /// </summary>
        internal void PresetFocusedNode(TreeListNode precomputedNode) {
            if(precomputedNode != null && !object.ReferenceEquals(precomputedNode.TreeList, this)) return;
            SetFocusedNodeCore(precomputedNode);
        }

        void SetFocusedNodeCore(TreeListNode value) {
            this.focusedNode = value;
        }

        /// <summary>
        /// Opens the ancestors, then scrolls so that the node sits at the top when it is above the
        /// view and at the bottom when it lies at or past the bottom.
        /// </summary>
        public virtual int MakeNodeVisible(TreeListNode node) {
            if(node == null) return -1;
            ExpandToRoot(node);
            int result = GetVisibleIndexByNode(node);
            if(result < 0) return result;
            if(result < TopVisibleNodeIndex)
                TopVisibleNodeIndex = result;
            else {
                // rowAsFooterCount holds the footer rows between the top row and the target only
                // while ViewInfo.CalcVisibleNodeCount runs, and is zeroed right after.
                rowAsFooterCount = GetRowsAsFootersCount(TopVisibleNodeIndex, result);
                int fromBottom = this.ViewInfo.CalcVisibleNodeCount(TopVisibleNode);
                // Example: top 10, 15 rows fit, target 30: since 10 + 15 <= 30, the top becomes 30
                // - 15 + 1 = 16, so the target is the last row shown. Math.Max makes the target
                // itself the top when no row fits.
                if(TopVisibleNodeIndex + fromBottom <= result) TopVisibleNodeIndex = result - Math.Max(1, fromBottom) + 1;
                rowAsFooterCount = 0;
            }
            // Any extra visible rows reported by the view info then pull the top index back by
            // that many rows.
            CheckIncreaseVisibleRows();
            return result;
        }
        protected internal virtual void CheckIncreaseVisibleRows() {
            if(this.ViewInfo.RowsInfo.IncreaseVisibleRows > 0)
                TopVisibleNodeIndex -= this.ViewInfo.RowsInfo.IncreaseVisibleRows;
        }
        /// <summary>
        /// Opens ancestors from the parent upward and stops at the first one that is already
        /// expanded and visible. Each ancestor's index is read before it is expanded; when that
        /// index is below TopVisibleNodeIndex, including -1 for an ancestor that is not yet
        /// visible, the top index is pushed down by the ancestor's direct child count.
        /// </summary>
        protected void ExpandToRoot(TreeListNode node) {
            if(node == null) return;
            BeginUpdate();
            try {
                for(TreeListNode pnode = node.ParentNode; pnode != null; pnode = pnode.ParentNode) {
                    int vi = GetVisibleIndexByNode(pnode);
                    if(pnode.Expanded && vi > -1) {
                        break;
                    }
                    pnode.Expanded = true;
                    if(vi < TopVisibleNodeIndex) TopVisibleNodeIndex += pnode.Nodes.Count;
                }
            }
            finally {
                EndUpdate();
            }
        }
        /// <summary>
        /// A node adds one only when the filter shows it, but the children of an expanded node are
        /// visited even when the node itself is filtered out.
        /// </summary>
        private void GetVisibleNodesCount(TreeListNode node, ref int count) {
            if(TreeListFilterHelper.IsNodeVisible(node)) count++;
            if(node.HasChildren && node.Expanded) {
                foreach(TreeListNode cn in node.Nodes) GetVisibleNodesCount(cn, ref count);
            }
        }
        /// <summary>
        /// The auto-filter row maps to AutoFilterNodeId, and a node that is not visible maps to -1.
        /// </summary>
        public int GetVisibleIndexByNode(TreeListNode node) {
            if(TreeListAutoFilterNode.IsAutoFilterNode(node)) return AutoFilterNodeId;
            if(!IsNodeVisible(node))
                return -1;
            return GetVisibleIndexByNodeCore(node);
        }

        /// <summary>
        /// Sums the visible rows of every earlier sibling's subtree, then adds one for a visible
        /// parent plus the parent's own index, computed recursively; at root level the sum is the
        /// answer. Example: root A, expanded with two children, then root B whose first child is a
        /// leaf and whose second child is the node: 1 + 1 + 3 = 5.
        /// </summary>
        private int GetVisibleIndexByNodeCore(TreeListNode node) {
            int index = 0;
            TreeListNodes owner = node.owner;
            if(owner == null) return -1;
            int nodeIndex = owner.IndexOf(node);
            for(int i = nodeIndex - 1; i >= 0; i--) GetVisibleNodesCount(owner[i], ref index);
            node = owner.ParentNode;
            if(node == null) {
                return index;
            }
            if(TreeListFilterHelper.IsNodeVisible(node)) index++;
            index += GetVisibleIndexByNodeCore(node);
            return index;
        }
        /// <summary>
        /// AutoFilterNodeId returns the auto-filter row's node, or null when there is no
        /// auto-filter row. Any other index is found by LocateNode, which starts counting from zero
        /// at the root Nodes.
        /// </summary>
        public TreeListNode GetNodeByVisibleIndex(int index) {
            if(index == AutoFilterNodeId) return this.ViewInfo.AutoFilterRowInfo != null ? this.ViewInfo.AutoFilterRowInfo.Node : null;
            int i = 0;
            TreeListNode node = LocateNode(Nodes, ref i, index);
            return node;
        }

        #endregion
    }
}
