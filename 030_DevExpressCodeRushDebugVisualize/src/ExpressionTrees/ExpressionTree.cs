/*
 * Wraps one root ExpressionTreeNode as a tree that can be expanded, collapsed, evaluated and
 * redrawn, and turns the many visual-info changes of its nodes into single VisualInfoChanged
 * events. Each bulk operation runs between BeginUpdate and EndUpdate. Node changes that arrive in
 * between only set a flag, and the last EndUpdate raises one event carrying the current visuals
 * and the expanded or collapsed node, if any. A tree can hang under a ParentTree: evaluation runs
 * the parent chain first, and ClearEpse lets pure ancestors clear side-effect marks on this tree's
 * nodes. Location holds the tree's span and its assigned-to span in the text buffer.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Options;
using Microsoft.CodeAnalysis.Text;
using System.Threading.Tasks;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeAnalysis.Debugger;
using System.Diagnostics;
using System.Linq;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees
{
    [DebuggerDisplay("{TopNode}")]
    public class ExpressionTree : IDisposable
    {
        public ExpressionTree ParentTree { get; }
        public ExpressionTreeNode TopNode { get; }
        /// <summary>
        /// Found through FindNode with a test for Focused and one for ChildFocused, the mark
        /// ExpressionTreeNavigator puts on the ancestors of the focused node. FindNode can return
        /// null, as HasNestedTopNodes shows, so callers must handle the case where nothing is
        /// focused.
        /// </summary>
        public ExpressionTreeNode FocusedNode => TopNode.FindNode(n => n.Focus == ExpressionTreeNodeFocus.Focused, n => n.Focus == ExpressionTreeNodeFocus.ChildFocused);

        public bool IsVisible => TopNode.IsVisible;

        public bool HasSingleNode => !TopNode.HasChildren;

        public bool HasNestedTopNodes => TopNode.FindNode(n => n.IsNestedTopNode) != null;

        public TextSpan Span => TopNode.Span;
        public LinePositionSpan LineSpan => TopNode.LineSpan;

        public TextSpan AssignedToSpan => spans.AssignedToSpan;

        public IElementLocation Location => spans;
        public IEnumerable<ElementVisualInfo> ExpressionVisuals => TopNode.VisualInfoTree;

        public bool IsCondition => TopNode.IsCondition;
        public bool IsLiteral => TopNode.IsLiteral;

        /// <summary>
        /// Nesting depth of BeginUpdate calls; notifications go out only at zero. For example, an
        /// Expand inside an outer BeginUpdate leaves the depth at 1 after its own EndUpdate, so the
        /// event waits for the outer EndUpdate.
        /// </summary>
        private int suppressNotification = 0;
        /// <summary>
        /// Set when a node change arrives while notifications are suppressed, so the closing
        /// EndUpdate knows it must raise one event.
        /// </summary>
        private bool changed = false;

        /// <summary>
        /// A single instance is reused for every event, and SetValues overwrites it each time, so
        /// handlers should read it during the call and not keep it.
        /// </summary>
        private TreeVisualInfoEventArgs visualInfoChangedEventArgs = new TreeVisualInfoEventArgs();
        private ExpressionTreeLocation spans;
        internal event EventHandler<TreeVisualInfoEventArgs> VisualInfoChanged;

        internal ExpressionTree(ITextBuffer buffer, ExpressionTreeNode topNode, TextSpan assignedToSpan) : this(buffer, topNode, assignedToSpan, null)
        {
        }

        public ExpressionTree(ITextBuffer buffer, ExpressionTreeNode topNode, TextSpan assignedToSpan, ExpressionTree parentTree)
        {
            // TopNode must be set first, because both ClearEpse and the Span read for the location
            // below go through it.
            TopNode = topNode;
            TopNode.StartTrackingVisualInfoChanges(Node_VisualInfoChanged);
            ParentTree = parentTree;
            // Applies side-effect clearing from pure ancestor trees as soon as the tree is built,
            // before any evaluation.
            ClearEpse(ParentTree);
            spans = new ExpressionTreeLocation(buffer, Span, assignedToSpan);
        }

        private void OnChanged(ExpressionTreeNode expandedOrCollapsedNode)
        {
            // Outside any update the event fires at once with the given node; inside one, only the
            // flag is set and EndUpdate fires the event later.
            if (suppressNotification == 0)
            {
                OnVisualInfoChanged(PrepareChangeEventArgs(expandedOrCollapsedNode));
                changed = false;
            }
            else
            {
                changed = true;
            }
        }

        private void OnVisualInfoChanged(TreeVisualInfoEventArgs ea)
        {
            VisualInfoChanged?.Invoke(this, ea);
        }

        private TreeVisualInfoEventArgs PrepareChangeEventArgs(ExpressionTreeNode expandedOrCollapsedNode)
        {
            // Fills the shared args with the visual info of the whole tree and the expanded or
            // collapsed node, which is null for plain node changes.
            visualInfoChangedEventArgs.SetValues(ExpressionVisuals, expandedOrCollapsedNode);
            return visualInfoChangedEventArgs;
        }

        private void Node_VisualInfoChanged(object sender, EventArgs e)
        {
            // Node changes carry no expanded or collapsed node; inside an update this only marks
            // the tree as changed.
            OnChanged(null);
        }

        public void BeginUpdate()
        {
            suppressNotification++;
        }

        /// <summary>
        /// Must pair with an earlier BeginUpdate. Trace: Expand calls BeginUpdate (depth 0 to 1),
        /// node changes set changed, then EndUpdate drops the depth to 0 and calls OnChanged(node).
        /// The result is one event instead of one per node change.
        /// </summary>
        public void EndUpdate(ExpressionTreeNode expandedOrCollapsedNode)
        {
            suppressNotification--;

            if (suppressNotification == 0 && changed)
            {
                OnChanged(expandedOrCollapsedNode);
            }
        }

        public ExpressionTreeNode GetNodeFor(IElementLocation location)
        {
            // Counts both a node whose span equals the location's span and a node whose location
            // contains it as a match.
            return TopNode.FindNode(node => node.Location.Span == location.Span || node.Location.Contains(location));
        }

        public ExpressionTreeNode GetLeafNode(int position)
        {
            // TextSpan.Contains takes the start and excludes the end, so a node spanning [4,9)
            // matches positions 4 through 8 but not 9.
            return TopNode.FindLeafNode(node => node.Span.Contains(position));
        }

        public void Toggle(ExpressionTreeNode node, IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider)
        {
            if (node == null)
            {
                return;
            }
            // The choice follows the node's current state, so repeated calls alternate between
            // collapsing and expanding.
            if (node.IsExpanded)
            {
                Collapse(node);
            }
            else
            {
                Expand(node, visualInfoFactory, optionsProvider);
            }
        }

        public void Expand(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider)
        {
            Expand(TopNode, visualInfoFactory, optionsProvider);
        }

        public void Expand(ExpressionTreeNode node, IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider)
        {
            if (node == null)
            {
                return;
            }

            // The update bracket folds all visual changes of the expansion into one event that
            // names this node.
            BeginUpdate();
            try
            {
                node.Expand(visualInfoFactory, optionsProvider);
            }
            finally
            {
                EndUpdate(node);
            }
        }

        public void Collapse()
        {
            Collapse(TopNode);
        }

        public void Collapse(ExpressionTreeNode node)
        {
            if (node == null)
            {
                return;
            }

            BeginUpdate();
            try
            {
                node.Collapse(node.Level);
            }
            finally
            {
                EndUpdate(node);
            }
        }

        /// <summary>
        /// Starts from the top node, so the whole tree is evaluated, together with its parent
        /// chain.
        /// </summary>
        public Task EvaluateAsync(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider, IExpressionEvaluator evaluator,
                                    ICodeGenerator codeGenerator, ISymbolCache cache, EvaluateExpressionReason reason,
                                        IDebugVisualizerOutput output)
        {
            return EvaluateAsync(visualInfoFactory, optionsProvider, evaluator, codeGenerator, cache, reason, output, TopNode);
        }

        public async Task EvaluateAsync(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider, IExpressionEvaluator evaluator,
                                        ICodeGenerator codeGenerator, ISymbolCache cache, EvaluateExpressionReason reason, 
                                        IDebugVisualizerOutput output, ExpressionTreeNode node)
        {
            if (node == null)
            {
                return;
            }

            BeginUpdate();
            try
            {
                // The parent chain is evaluated before this node, each ancestor through this same
                // method. ClearEpse runs again between the two steps.
                if (ParentTree != null)
                {
                    await ParentTree.EvaluateAsync(visualInfoFactory, optionsProvider, evaluator, codeGenerator, cache, reason, output).ConfigureAwait(false);
                    ClearEpse(ParentTree);
                }
                // Because of ConfigureAwait(false), the rest of the method, including EndUpdate
                // and the event it may raise, can run off the caller's synchronization context.
                await node.EvaluateAsync(visualInfoFactory, optionsProvider, evaluator, codeGenerator, cache, reason, output).ConfigureAwait(false);
            }
            finally
            {
                EndUpdate(null);
            }
        }

        public void UpdateNodeValues(ExpressionTree existingTree)
        {
            // Values are copied only from a tree at the same span; any other tree is ignored and
            // no notification is raised.
            if (Span != existingTree.Span)
            {
                return;
            }

            BeginUpdate();
            try
            {
                TopNode.UpdateNodeValues(existingTree);
            }
            finally
            {
                EndUpdate(null);
            }
        }

        public void Invalidate(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider)
        {
            BeginUpdate();
            try
            {
                // Rebuilds visual info on the nodes Accept visits. The bracket turns the resulting
                // changes into one event with no expanded node.
                TopNode.Accept(n => n.UpdateVisualInfo(visualInfoFactory, optionsProvider));
            }
            finally
            {
                EndUpdate(null);
            }
        }

        /// <summary>
        /// Walks up the parent chain. For each ancestor whose top node is pure, every node of this
        /// tree clears the side effect tied to that ancestor's span. For example, with a pure
        /// parent P and a non-pure grandparent G, only P's span is cleared.
        /// </summary>
        private void ClearEpse(ExpressionTree parentExpressionTree)
        {
            if (parentExpressionTree == null)
            {
                return;
            }
            if (parentExpressionTree.TopNode.IsPure)
            {
                TopNode.Accept(n => n.ClearSideEffect(parentExpressionTree.Span));
            }
            if (parentExpressionTree.ParentTree != null)
            {
                ClearEpse(parentExpressionTree.ParentTree);
            }
        }

        public void Show(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider)
        {
            // Visual info is created for the top node and for nested top nodes only; other nodes
            // get none here.
            TopNode.CreateVisualInfo(visualInfoFactory, optionsProvider);
            TopNode.Accept(n => ShowIfTopNode(n, visualInfoFactory, optionsProvider));
        }

        private void ShowIfTopNode(ExpressionTreeNode node, IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider)
        {
            // Nested top nodes are set to Level 2 before their visual info is created, so that
            // info is built with that level.
            if (node.IsNestedTopNode)
                node.Level = 2;
            if (node == TopNode || node.IsNestedTopNode)
                node.CreateVisualInfo(visualInfoFactory, optionsProvider);
        }

        public void Dispose()
        {
            // ExpressionTreeCache calls this when it drops a tree; each node Accept visits is
            // disposed.
            TopNode.Accept(n => n.Dispose());
        }
    }
}
