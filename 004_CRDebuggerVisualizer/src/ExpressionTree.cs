/*
 * Holds the nodes of one parsed expression and coordinates expanding, collapsing and evaluating
 * them while batching change notifications. The nodes are sorted once, and the top node is reached
 * from the first of them. Each node's VisualInfoChanged goes to Node_VisualInfoChanged, which
 * relinks child visuals and calls OnChanged. OnChanged raises VisualInfoChanged at once only when
 * no BeginUpdate is outstanding; otherwise it sets a flag that EndUpdate acts on when the count
 * returns to zero. A tree may have a parent tree: evaluation runs the parent chain first, then
 * evaluates the chosen node upward and recomputes boolean conclusiveness.
 */
namespace CR_DebuggerVisualizer
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;

    #endregion Using Directives

    [DebuggerDisplay("{TopNode}")]
    internal class ExpressionTree : IDisposable
    {
        /// <summary>
        /// Sorted by ExpressionTreeNodeComparer; TopNode reads the first entry, so the list must
        /// not be empty.
        /// </summary>
        private List<ExpressionTreeNode> _Nodes;
        /// <summary>
        /// Depth of nested BeginUpdate calls; change notifications are held while it is above zero.
        /// </summary>
        private int _SuppressNotification;
        /// <summary>
        /// Records that a change arrived while notifications were held, so the outermost EndUpdate
        /// raises one event for the whole batch.
        /// </summary>
        private bool _Changed;
        /// <summary>
        /// A single args instance is reused for every raise; PrepareChangeEventArgs refills it with
        /// the current visuals each time.
        /// </summary>
        private ExpressionTreeEventArgs _VisualInfoChangedEventArgs;
        /// <summary>
        /// Own, statement and assigned-to ranges, bound to and unbound from the document together
        /// with the nodes.
        /// </summary>
        private ExpressionTreeLocation _Ranges;

        internal ExpressionTree(IEnumerable<ExpressionTreeNode> nodes, SourceRange statementRange, SourceRange assignedToRange)
            : this(nodes, statementRange, assignedToRange, null, null)
        {
        }

        public ExpressionTree(IEnumerable<ExpressionTreeNode> nodes, SourceRange statementRange, SourceRange assignedToRange, TextDocument document, ExpressionTree parentTree)
        {
            _VisualInfoChangedEventArgs = new ExpressionTreeEventArgs();
            _Nodes = new List<ExpressionTreeNode>(nodes);
            // The sort must come before anything reads _Nodes[0], because TopNode, and therefore
            // Range, used a few lines below, depend on the first entry.
            _Nodes.Sort(new ExpressionTreeNodeComparer());
            foreach (ExpressionTreeNode node in _Nodes)
            {
                node.VisualInfoChanged += new EventHandler(Node_VisualInfoChanged);
            }

            ParentTree = parentTree;
            // Needs ParentTree and the sorted nodes already set; it walks the whole ancestor
            // chain.
            ClearEpse(ParentTree);

            _Ranges = new ExpressionTreeLocation(Range, statementRange, assignedToRange);

            // With no document, as through the internal constructor, nothing is bound to edit
            // points.
            if (document != null) BindToCode(document);
        }

        internal event EventHandler<ExpressionTreeEventArgs> VisualInfoChanged;

        public void BeginUpdate()
        {
            _SuppressNotification++;
        }

        public void EndUpdate()
        {
            // Only the outermost EndUpdate, which brings the count back to zero, can raise the
            // event. For example, Toggle calling Expand nests no deeper than one level, so the
            // drop from 1 to 0 fires one notification for all node changes made inside.
            if (--_SuppressNotification == 0 && _Changed)
                OnChanged();
        }

        public ExpressionTreeNode GetNodeFor(IElementLocation location)
        {
            // The first match in sorted order wins, so when several nodes contain the location,
            // the one with the lowest NestingLevel, then the earliest start, is returned; null
            // when none matches.
            return Nodes.FirstOrDefault(node => node.Location.Range == location.Range || node.Location.Contains(location));
        }

        public bool IsExpanded(ExpressionTreeNode node)
        {
            if (node == null) return false;
            // A node counts as expanded when some visible node below it has Level equal to its
            // NestingLevel.
            return Nodes.Any(n => n.IsVisible && n.HasAsParent(node) && n.Level == n.NestingLevel);
        }

        public void Toggle(ExpressionTreeNode node)
        {
            if (IsExpanded(node))
                Collapse(node);
            else
                Expand(node);
        }

        public void Expand()
        {
            Expand(TopNode);
        }

        public void Expand(ExpressionTreeNode node)
        {
            if (node == null) return;
            BeginUpdate();
            try
            {
                // Only when at least one child is found is the node itself marked expanded, so a
                // node without children stays collapsed.
                bool hasChildren = false;
                foreach (ExpressionTreeNode child in GetDirectOrNestedTopChildren(node))
                {
                    hasChildren = true;
                    // Nested top nodes are shown by moving them one level below the expanded node;
                    // other children get visual info created.
                    if (child.IsNestedTopNode)
                        child.Level = node.Level + 1;
                    else
                        child.CreateVisualInfo();
                }
                if (hasChildren)
                {
                    node.Expand();
                    node.UpdateVisualInfo(false);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        public void Collapse()
        {
            Collapse(TopNode);
        }

        public void Collapse(ExpressionTreeNode node)
        {
            if (node == null) return;
            BeginUpdate();
            try
            {
                // Every visible descendant is handled, not just direct children: each is
                // collapsed, nested top nodes move back to the node's level, and others lose their
                // visual info.
                foreach (ExpressionTreeNode child in Nodes.Where(n => n.IsVisible && n.HasAsParent(node)))
                {
                    child.Collapse();
                    if (child.IsNestedTopNode)
                        child.Level = node.Level;
                    else
                        child.RemoveVisualInfo();
                }
                // The node is marked collapsed even when no visible descendant was found.
                node.Collapse();
                node.UpdateVisualInfo(false);
            }
            finally
            {
                EndUpdate();
            }
        }

        public BooleanConclusiveness IsConclusive(ExpressionTreeNode node)
        {
            if (node == null) return BooleanConclusiveness.NotConclusive;
            // ExpressionUtils picks, among the visualizable siblings under the node's parent,
            // those that decide the parent's boolean value. Result: SingleConclusive when the node
            // is the only one picked, MultipleConclusive when it is among several, otherwise
            // NotConclusive. For example, with siblings a and b both picked and node b, the result
            // is MultipleConclusive.
            IEnumerable<ExpressionTreeNode> focusableChildren = GetDirectFocusableChildren(node.Parent);
            IEnumerable<ExpressionTreeNode> conclusiveChildren = ExpressionUtils.FindConclusiveBooleanExpressionNodes(node.Parent, focusableChildren);
            if (conclusiveChildren == null || !conclusiveChildren.Any()) return BooleanConclusiveness.NotConclusive;
            if (conclusiveChildren.Count() == 1)
                return conclusiveChildren.First() == node ? BooleanConclusiveness.SingleConclusive : BooleanConclusiveness.NotConclusive;
            return conclusiveChildren.Contains(node) ? BooleanConclusiveness.MultipleConclusive : BooleanConclusiveness.NotConclusive;
        }

        public void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason)
        {
            Evaluate(evaluator, vsDebugger, cache, reason, TopNode);
        }

        public void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, ExpressionTreeNode node)
        {
            if (node == null) return;
            BeginUpdate();
            try
            {
                // The ancestor trees are evaluated first, and ClearEpse is then applied again so
                // it reads IsPure from the evaluated ancestors.
                if (ParentTree != null)
                {
                    ParentTree.Evaluate(evaluator, vsDebugger, cache, reason);
                    ClearEpse(ParentTree);
                }
                EvaluateCore(evaluator, vsDebugger, cache, reason, node);
                // Conclusiveness is recomputed after the values change, inside the same batch, so
                // listeners see one notification.
                UpdateConclusiveBooleanExpressions(evaluator, vsDebugger, cache, reason);
            }
            finally
            {
                EndUpdate();
            }
        }

        public void UpdateNodeValues(ExpressionTree existingTree)
        {
            // Values are taken only from a tree over the same range; otherwise nothing changes.
            if (Range != existingTree.Range) return;
            BeginUpdate();
            try
            {
                foreach (ExpressionTreeNode node in _Nodes)
                {
                    // Nodes that cannot be visualized are skipped; each other node gets the value
                    // of whichever node GetNodeFor finds for its location in the old tree.
                    if (node.CanBeVisualized)
                        node.CopyValueFrom(existingTree.GetNodeFor(node.Location));
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        public void Invalidate(bool formatDisplayValue)
        {
            BeginUpdate();
            try
            {
                foreach (ExpressionTreeNode node in _Nodes)
                {
                    // All nodes are refreshed inside one batch, so at most one change event is
                    // raised.
                    node.UpdateVisualInfo(formatDisplayValue);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        public void Dispose()
        {
            // Nodes are disposed first; unbinding then releases the ranges and each node from the
            // document.
            foreach (ExpressionTreeNode node in _Nodes)
            {
                node.Dispose();
            }
            UnbindFromCode();
        }

        private void BindToCode(IDisposableEditPointFactory editPointFactory)
        {
            _Ranges.BindToCode(editPointFactory);
            foreach (ExpressionTreeNode node in Nodes)
            {
                node.BindToCode(editPointFactory);
            }
        }

        private void UnbindFromCode()
        {
            _Ranges.UnbindFromCode();
            foreach (ExpressionTreeNode node in Nodes)
            {
                node.UnbindFromCode();
            }
        }

        private void ClearEpse(ExpressionTree parentExpressionTree)
        {
            // Recursion ends at the tree with no parent. For example, with parent B whose top node
            // is pure and grandparent A whose top node is not, every node here gets ClearEpse with
            // B's range only.
            if (parentExpressionTree == null) return;
            if (parentExpressionTree.TopNode.IsPure)
            {
                foreach (ExpressionTreeNode node in Nodes)
                {
                    node.ClearEpse(parentExpressionTree.Range);
                }
            }
            if (parentExpressionTree.ParentTree != null)
                ClearEpse(parentExpressionTree.ParentTree);
        }

        private void EvaluateCore(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, ExpressionTreeNode node)
        {
            if (node == null) return;
            // The node's subtree is evaluated first, then the climb tries each ancestor in turn.
            EvaluateNodeAndChildren(evaluator, vsDebugger, cache, reason, node);
            TryEvaluateParent(evaluator, vsDebugger, cache, reason, node.Parent);
        }

        private void EvaluateNodeAndChildren(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, ExpressionTreeNode node)
        {
            if (node == null) return;
            // Materialized once, so both passes below walk the same children without filtering
            // Nodes again.
            IList<ExpressionTreeNode> children = GetDirectChildren(node).ToList();
            foreach (ExpressionTreeNode child in children)
            {
                // First pass: children that do not depend on the parent are evaluated before the
                // node itself, depth first.
                if (!child.EvaluationDependsOnParent)
                {
                    EvaluateNodeAndChildren(evaluator, vsDebugger, cache, reason, child);
                    // A pure child that evaluated without error or exception has its range cleared
                    // from the node's marks via ClearEpse.
                    if (child.IsPure && !child.EvaluatedWithError && !child.EvaluationThrewException)
                        node.ClearEpse(child.Range);
                }
            }

            // The node is evaluated after its independent children and before the children whose
            // evaluation depends on it.
            node.Evaluate(evaluator, vsDebugger, cache, reason);

            foreach (ExpressionTreeNode child in children)
            {
                // Second pass: children that depend on the parent run only now that the node has
                // its value.
                if (child.EvaluationDependsOnParent)
                {
                    EvaluateNodeAndChildren(evaluator, vsDebugger, cache, reason, child);
                    if (child.IsPure && !child.EvaluatedWithError && !child.EvaluationThrewException)
                        node.ClearEpse(child.Range);
                }
            }
        }

        private void TryEvaluateParent(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, ExpressionTreeNode node)
        {
            if (node == null) return;
            IList<ExpressionTreeNode> children = GetDirectFocusableChildren(node).ToList();
            // Only an impure parent clears the ranges of its pure children from its own marks.
            if (!node.IsPure)
            {
                foreach (ExpressionTreeNode child in children)
                {
                    if (child.IsPure)
                        node.ClearEpse(child.Range);
                }
            }
            foreach (ExpressionTreeNode child in children)
            {
                // The parent waits until every child is evaluated. Scanning stops at the first
                // conclusive child, so later operands of a short-circuited boolean are not
                // required.
                if (!child.IsEvaluated) return;
                if (child.BooleanConclusive != BooleanConclusiveness.NotConclusive) break;
            }
            // Evaluating this node may complete its own parent's children, so the climb continues
            // until a node still waits on a child or the top is passed, where Parent is null.
            node.Evaluate(evaluator, vsDebugger, cache, reason);
            TryEvaluateParent(evaluator, vsDebugger, cache, reason, node.Parent);
        }

        public void UpdateConclusiveBooleanExpressions(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason)
        {
            UpdateConclusiveBooleanExpressions(evaluator, vsDebugger, cache, reason, TopNode);
        }

        private void UpdateConclusiveBooleanExpressions(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, ExpressionTreeNode node)
        {
            // Runs top-down over the visualizable nodes.
            BooleanConclusiveness conclusiveness = IsConclusive(node);
            if (conclusiveness != node.BooleanConclusive)
            {
                node.BooleanConclusive = conclusiveness;
                // When a node stops being conclusive, its parent's scan in TryEvaluateParent no
                // longer stops at it, so the parent is tried again and may now wait on later
                // children.
                if (node.BooleanConclusive == BooleanConclusiveness.NotConclusive)
                    TryEvaluateParent(evaluator, vsDebugger, cache, reason, node.Parent);
            }
            foreach (ExpressionTreeNode child in GetDirectFocusableChildren(node))
            {
                UpdateConclusiveBooleanExpressions(evaluator, vsDebugger, cache, reason, child);
            }
        }

        private bool HasChildrenWithModifiedValue(ExpressionTreeNode node)
        {
            // Scans children in order and stops at the first one that is not conclusive. That
            // child is still checked for a modified value, so [conclusive, modified] gives true
            // while [not conclusive and unmodified, modified] gives false.
            foreach (ExpressionTreeNode child in GetDirectChildren(node))
            {
                if (child.IsEvaluatedValueModified) return true;
                if (child.BooleanConclusive == BooleanConclusiveness.NotConclusive) return false;
            }
            return false;
        }

        public IEnumerable<ExpressionTreeNode> GetDirectChildren(ExpressionTreeNode node)
        {
            return Nodes.Where(n => n.Parent == node);
        }

        public IEnumerable<ExpressionTreeNode> GetDirectOrNestedTopChildren(ExpressionTreeNode node)
        {
            // Besides direct children, this includes nested top nodes at any depth below the node.
            return Nodes.Where(n => n.Parent == node || (n.IsNestedTopNode && n.HasAsParent(node)));
        }

        public IEnumerable<ExpressionTreeNode> GetDirectFocusableChildren(ExpressionTreeNode node)
        {
            // Only children with CanBeVisualized.
            return GetDirectChildren(node).Where(n => n.CanBeVisualized);
        }

        public ExpressionTree ParentTree { get; private set; }

        public ExpressionTreeNode TopNode
        {
            // Follows the first sorted node up to its top parent; an empty node list makes this
            // throw.
            get { return _Nodes[0].TopParent; }
        }

        public ExpressionTreeNode FocusedNode
        {
            // First focused node in sorted order, or null when none is focused.
            get { return _Nodes.FirstOrDefault(n => n.Focus == ExpressionTreeNodeFocus.Focused); }
        }

        public bool IsVisible
        {
            get { return TopNode.IsVisible; }
        }

        public bool HasSingleNode
        {
            // True when the top node has no visualizable direct children.
            get { return !GetDirectFocusableChildren(TopNode).Any(); }
        }

        public bool HasNestedTopNodes
        {
            get { return Nodes.Any(n => n.IsNestedTopNode); }
        }

        public SourceRange Range
        {
            get { return TopNode.Range; }
        }

        public SourceRange ParentStatementRange
        {
            get { return _Ranges.ParentStatementRange; }
        }

        public SourceRange AssignedToRange
        {
            get { return _Ranges.AssignedToRange; }
        }

        public IEnumerable<ExpressionTreeNode> Nodes
        {
            get { return _Nodes; }
        }

        public IEnumerable<ElementVisualInfo> ExpressionVisuals
        {
            // Only nodes that currently have visual info, in sorted order.
            get { return Nodes.Where(node => node.VisualInfo != null).Select(node => node.VisualInfo); }
        }

        private void OnChanged()
        {
            // Inside a batch the change is only recorded; EndUpdate raises it later.
            if (_SuppressNotification == 0)
            {
                OnVisualInfoChanged(PrepareChangeEventArgs());
                _Changed = false;
            }
            else
                _Changed = true;
        }

        private void OnVisualInfoChanged(ExpressionTreeEventArgs ea)
        {
            EventHandler<ExpressionTreeEventArgs> handler = VisualInfoChanged;
            if (handler != null) handler(this, ea);
        }

        private ExpressionTreeEventArgs PrepareChangeEventArgs()
        {
            _VisualInfoChangedEventArgs.SetValues(ExpressionVisuals);
            return _VisualInfoChangedEventArgs;
        }

        private void Node_VisualInfoChanged(object sender, EventArgs e)
        {
            ExpressionTreeNode node = (ExpressionTreeNode)sender;
            foreach (ExpressionTreeNode child in GetDirectChildren(node))
            {
                // Direct children follow the changed node's new visual info as their parent info;
                // nested top nodes keep theirs.
                if (child.VisualInfo != null && !child.IsNestedTopNode)
                    child.VisualInfo.ParentInfo = node.VisualInfo;
            }
            OnChanged();
        }
    }
}
