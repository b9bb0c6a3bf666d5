/*
 * Captures which nodes of an expression tree are expanded, as one boolean per node position, and
 * replays that on a tree with the same node count. From marks a node when it is the parent of a
 * visible, visualizable node, other than the top node, whose Level equals its NestingLevel.
 * ApplyTo expands the marked positions only after checking that all of them can still be expanded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CR_DebuggerVisualizer
{
    [Serializable]
    internal class ExpansionState
    {
        /// <summary>
        /// Indexed by each node's position in tree.Nodes, so the state only makes sense for a tree
        /// that enumerates its nodes in the same order.
        /// </summary>
        private readonly bool[] _NodeStates;

        private ExpansionState(bool[] nodeStates)
        {
            _NodeStates = nodeStates;
        }

        public static ExpansionState From(ExpressionTree tree)
        {
            if (tree == null)
            {
                return null;
            }

            List<ExpressionTreeNode> nodes = tree.Nodes.ToList();
            bool[] nodeStates = new bool[nodes.Count];

            foreach (ExpressionTreeNode node in nodes)
            {
                if (node == tree.TopNode || !node.CanBeVisualized || !node.IsVisible || node.Level != node.NestingLevel)
                {
                    continue;
                }

                int parentIndex = nodes.IndexOf(node.Parent);
                nodeStates[parentIndex] = true;
            }

            return new ExpansionState(nodeStates);
        }
        
        public void ApplyTo(ExpressionTree tree)
        {
            if (tree == null)
            {
                return;
            }

            List<ExpressionTreeNode> nodes = tree.Nodes.ToList();
            // A different node count means a different tree, so nothing is restored.
            if (nodes.Count != _NodeStates.Length)
            {
                return;
            }

            // A marked node that cannot be visualized or has no focusable children stops the whole
            // restore before any node is expanded.
            for (int i = 0; i < _NodeStates.Length; i++)
            {
                if (!_NodeStates[i])
                {
                    continue;
                }

                ExpressionTreeNode node = nodes[i];

                if (!node.CanBeVisualized)
                {
                    return;
                }

                if (!tree.GetDirectFocusableChildren(node).Any())
                {
                    return;
                }
            }

            for (int i = 0; i < _NodeStates.Length; i++)
            {
                if (!_NodeStates[i])
                {
                    continue;
                }

                tree.Expand(nodes[i]);
            }
        }

        public override string ToString()
        {
            return string.Join(", ", _NodeStates);
        }
    }
}
