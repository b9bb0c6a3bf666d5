/*
 * Moves the focus mark around an ExpressionTree: to the top, to the parent, to the leftmost child,
 * and to the nearest focusable node on the left or right. Each move reads the tree's focused node,
 * picks a target by comparing text spans, and hands it to SetFocused, which does nothing when the
 * target is the current node. UpdateFocusInNodes marks the new node Focused and marks the nodes
 * above it, up to and including its common parent with the old node, ChildFocused.
 * ExpressionTree.FocusedNode relies on those marks to find the focused node again.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees
{
    class ExpressionTreeNavigator
    {
        private readonly ExpressionTree expressionTree;
        public ExpressionTreeNavigator(ExpressionTree expressionTree)
        {
            this.expressionTree = expressionTree;
        }
        public ExpressionTreeNode FocusedNode => expressionTree.FocusedNode;

        public void MoveTop()
        {
            // Each move does nothing when no node is focused.
            if (FocusedNode == null)
                return;
            SetFocused(FindTopParent(FocusedNode));
        }

        public void MoveUp()
        {
            if (FocusedNode == null)
                return;
            SetFocused(FindParent(FocusedNode));
        }

        public void MoveDown()
        {
            if (FocusedNode == null)
                return;
            SetFocused(FindMostLeftChild(FocusedNode));
        }

        public void MoveLeft()
        {
            if (FocusedNode == null)
                return;
            SetFocused(FindLeftSibling(FocusedNode));
        }

        public void MoveRight()
        {
            if (FocusedNode == null)
                return;
            SetFocused(FindRightSibling(FocusedNode));
        }

        public void SetFocused(ExpressionTreeNode newFocused)
        {
            ExpressionTreeNode oldFocused = FocusedNode;
            if (oldFocused == newFocused)
                return;
            UpdateFocusInNodes(oldFocused, newFocused);
        }

        private ExpressionTreeNode FindTopParent(ExpressionTreeNode node)
        {
            return node?.TopParent;
        }

        private ExpressionTreeNode FindParent(ExpressionTreeNode node)
        {
            // At the root there is no parent, so the node itself is returned and focus stays put.
            return node?.Parent ?? node;
        }

        /// <summary>
        /// Picks the child that starts furthest left: a candidate replaces the current pick only
        /// when it ends at or before the pick's start. With children [5,8) then [0,3), [0,3) wins
        /// because 3 &lt;= 5. With no focusable children the node itself is returned.
        /// </summary>
        private ExpressionTreeNode FindMostLeftChild(ExpressionTreeNode node)
        {
            if (node == null)
                return null;
            IEnumerable<ExpressionTreeNode> candidateNodes = node.GetFocusableChildren();
            ExpressionTreeNode result = null;
            foreach (var candidateNode in candidateNodes)
            {
                if (result != null && candidateNode.Span.End > result.Span.Start)
                    continue;
                result = candidateNode;
            }
            return result ?? node;
        }

        /// <summary>
        /// Mirror of FindMostLeftChild: a candidate replaces the pick only when it starts at or
        /// after the pick's end, so [0,3) then [5,8) yields [5,8).
        /// </summary>
        private ExpressionTreeNode FindMostRightChild(ExpressionTreeNode node)
        {
            if (node == null)
                return null;
            IEnumerable<ExpressionTreeNode> candidateNodes = node.GetFocusableChildren();
            ExpressionTreeNode result = null;
            foreach (var candidateNode in candidateNodes)
            {
                if (result != null && result.Span.End > candidateNode.Span.Start)
                    continue;
                result = candidateNode;
            }
            return result ?? node;
        }

        private ExpressionTreeNode FindLeftSibling(ExpressionTreeNode node)
        {
            return FindLeftSiblingCore(node, node);
        }

        /// <summary>
        /// Searches the parent's focusable children for the closest one ending at or before
        /// visitingNode's start, and if there is none, repeats the search one level up. At the root
        /// it returns startingNode, so moving left from the leftmost node leaves focus unchanged.
        /// </summary>
        private ExpressionTreeNode FindLeftSiblingCore(ExpressionTreeNode startingNode, ExpressionTreeNode visitingNode)
        {
            if (visitingNode?.Parent == null)
                return startingNode;
            IEnumerable<ExpressionTreeNode> candidateNodes = visitingNode.Parent.GetFocusableChildren();
            ExpressionTreeNode result = null;
            foreach (var candidateNode in candidateNodes)
            {
                if (candidateNode.Span.End <= visitingNode.Span.Start &&
                    (result == null || candidateNode.Span.Start >= result.Span.End))
                    result = candidateNode;
            }
            if (result == null)
                result = FindLeftSiblingCore(startingNode, visitingNode.Parent);
            // After a climb, the loop descends through rightmost children of expanded nodes while
            // they have a lower Level than startingNode and are not its ancestors. It stops at a
            // node with no focusable children, for which FindMostRightChild returns the node
            // itself.
            while (result != null && result.Level < startingNode.Level && !startingNode.HasAsParent(result) && result.IsExpanded)
            {
                ExpressionTreeNode child = FindMostRightChild(result);
                if (child == result)
                    break;
                result = child;
            }
            return result ?? visitingNode;
        }

        private ExpressionTreeNode FindRightSibling(ExpressionTreeNode node)
        {
            return FindRightSiblingCore(node, node);
        }

        /// <summary>
        /// Same search as FindLeftSiblingCore with the directions swapped: the nearest child
        /// starting at or after visitingNode's end, then a descent through leftmost children.
        /// </summary>
        private ExpressionTreeNode FindRightSiblingCore(ExpressionTreeNode startingNode, ExpressionTreeNode visitingNode)
        {
            if (visitingNode?.Parent == null)
                return startingNode;
            IEnumerable<ExpressionTreeNode> candidateNodes = visitingNode.Parent.GetFocusableChildren();
            ExpressionTreeNode result = null;
            foreach (var candidateNode in candidateNodes)
            {
                if (candidateNode.Span.Start >= visitingNode.Span.End &&
                    (result == null || candidateNode.Span.End <= result.Span.Start))
                    result = candidateNode;
            }
            if (result == null)
                result = FindRightSiblingCore(startingNode, visitingNode.Parent);
            while (result != null && result.Level < startingNode.Level && !startingNode.HasAsParent(result) && result.IsExpanded)
            {
                ExpressionTreeNode child = FindMostLeftChild(result);
                if (child == result)
                    break;
                result = child;
            }
            return result;
        }

        /// <summary>
        /// Walks first up its Parent chain until it equals second or one node is an ancestor of the
        /// other. For siblings A and B under P, A is unrelated to B, so P is tried next, and
        /// B.HasAsParent(P) gives P. Returns null when the chains never meet.
        /// </summary>
        private ExpressionTreeNode FindCommonParent(ExpressionTreeNode first, ExpressionTreeNode second)
        {
            if (first == null || second == null)
                return null;
            if (first == second)
                return first;
            if (first.HasAsParent(second))
                return second;
            if (second.HasAsParent(first))
                return first;
            return FindCommonParent(first.Parent, second);
        }

        /// <summary>
        /// Trace for moving down from P to its child C, where the common parent is P: the old loop
        /// clears nothing, C becomes Focused, and the new loop stops at P at once.
        /// </summary>
        private void UpdateFocusInNodes(ExpressionTreeNode oldFocused, ExpressionTreeNode newFocused)
        {
            ExpressionTreeNode commonParent = FindCommonParent(oldFocused, newFocused);
            if (oldFocused != null)
            {
                for (ExpressionTreeNode node = oldFocused; node != commonParent; node = node.Parent)
                    node.Focus = ExpressionTreeNodeFocus.NotFocused;
            }
            if (newFocused != null)
            {
                newFocused.Focus = ExpressionTreeNodeFocus.Focused;
                ExpressionTreeNode node = newFocused.Parent;
                if (newFocused != commonParent)
                {
                    for (; node != commonParent; node = node.Parent)
                        node.Focus = ExpressionTreeNodeFocus.ChildFocused;
                }
            }
            // The common parent lies on neither loop, so it is marked here. In the P to C move it
            // changes from Focused to ChildFocused.
            if (commonParent != null && commonParent != newFocused && commonParent.Focus != ExpressionTreeNodeFocus.ChildFocused)
            {
                commonParent.Focus = ExpressionTreeNodeFocus.ChildFocused;
            }
        }
    }
}
