/*
 * Moves focus around an ExpressionTree: each Move method finds the focused node, computes a target
 * from source ranges of focusable children, and passes it to SetFocused. Left and right are
 * decided by range order, not list order. SetFocused batches the re-marking inside
 * BeginUpdate/EndUpdate, clearing the old focus chain and marking the new node Focused and its
 * ancestors ChildFocused. Every Move does nothing when no node is focused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace CR_DebuggerVisualizer
{
	internal class ExpressionTreeNavigator
	{
		private ExpressionTree _ExpressionTree;
		public ExpressionTreeNode FocusedNode
		{
			get
			{
				// Found by a linear scan on every read, so one Move call scans the nodes several
				// times.
				return _ExpressionTree.Nodes.FirstOrDefault(IsFocused);
			}
		}
		public ExpressionTreeNavigator(ExpressionTree expressionTree)
		{
			_ExpressionTree = expressionTree;
		}
		public void MoveTop()
		{
			if(FocusedNode == null)
			{
				return;
			}
			SetFocused(FindTopParent(FocusedNode));
		}
		public void MoveUp()
		{
			if(FocusedNode == null)
			{
				return;
			}
			SetFocused(FindParent(FocusedNode));
		}
		public void MoveDown()
		{
			if(FocusedNode == null)
			{
				return;
			}
			SetFocused(FindMostLeftChild(FocusedNode));
		}
		public void MoveLeft()
		{
			if(FocusedNode == null)
			{
				return;
			}
			SetFocused(FindLeftSibling(FocusedNode));
		}
		public void MoveRight()
		{
			if(FocusedNode == null)
			{
				return;
			}
			SetFocused(FindRightSibling(FocusedNode));
		}
		public void SetFocused(ExpressionTreeNode newFocused)
		{
			ExpressionTreeNode oldFocused = FocusedNode;
			if(oldFocused == newFocused)
			{
				return;
			}
			// EndUpdate sits in finally so the batch is closed even if re-marking throws.
			_ExpressionTree.BeginUpdate();
			try
			{
				UpdateFocusInNodes(oldFocused, newFocused);
			}
			finally
			{
				_ExpressionTree.EndUpdate();
			}
		}
		private ExpressionTreeNode FindTopParent(ExpressionTreeNode node)
		{
			if(node == null)
			{
				return null;
			}
			return node.TopParent;
		}
		private ExpressionTreeNode FindParent(ExpressionTreeNode node)
		{
			if(node == null)
			{
				return null;
			}
			// A root has no parent, so moving up returns the node itself and SetFocused then
			// changes nothing.
			if(node.Parent == null)
			{
				return node;
			}
			return node.Parent;
		}
		/// <summary>
		/// Takes the first child, then replaces the pick whenever a child's range EndsBefore it,
		/// leaving the earliest child by range; with no focusable children the node itself is
		/// returned.
		/// </summary>
		private ExpressionTreeNode FindMostLeftChild(ExpressionTreeNode node)
		{
			if(node == null)
			{
				return null;
			}
			IEnumerable<ExpressionTreeNode> childNodes = GetDirectFocusableChildren(node);
			ExpressionTreeNode result = null;
			foreach(ExpressionTreeNode childNode in childNodes)
			{
				if(result != null)
				{
					if(!childNode.Range.EndsBefore(result.Range))
					{
						continue;
					}
				}
				result = childNode;
			}
			return result ?? node;
		}
		private ExpressionTreeNode FindMostRightChild(ExpressionTreeNode node)
		{
			if(node == null)
			{
				return null;
			}
			IEnumerable<ExpressionTreeNode> childNodes = GetDirectFocusableChildren(node);
			ExpressionTreeNode result = null;
			foreach(ExpressionTreeNode childNode in childNodes)
			{
				if(result != null)
				{
					if(!result.Range.EndsBefore(childNode.Range))
					{
						continue;
					}
				}
				result = childNode;
			}
			return result ?? node;
		}
		private ExpressionTreeNode FindLeftSibling(ExpressionTreeNode node)
		{
			return FindLeftSiblingCore(node, node);
		}
		/// <summary>
		/// Among the focusable children of the visiting node's parent, keeps those ending before
		/// the visiting node and picks the one starting last, the nearest left neighbour. With
		/// none, it repeats one level up; climbing past the root returns startingNode, so focus
		/// stays put.
		/// </summary>
		private ExpressionTreeNode FindLeftSiblingCore(ExpressionTreeNode startingNode, ExpressionTreeNode visitingNode)
		{
			if(visitingNode == null)
			{
				return startingNode;
			}
			IEnumerable<ExpressionTreeNode> childNodes = GetDirectFocusableChildren(visitingNode.Parent);
			ExpressionTreeNode result = null;
			foreach(ExpressionTreeNode childNode in childNodes)
			{
				if(!childNode.Range.EndsBefore(visitingNode.Range))
				{
					continue;
				}
				if(result != null)
				{
					if(!childNode.Range.StartsAfter(result.Range))
					{
						continue;
					}
				}
				result = childNode;
			}
			if(result == null)
			{
				result = FindLeftSiblingCore(startingNode, visitingNode.Parent);
			}
			// Descends an expanded, non-ancestor result with a lower Level through its rightmost
			// children. Example: leaving B's first child leftward finds B's left neighbour A; if A
			// is expanded, focus moves into A's last child.
			while((result != null && result.Level < startingNode.Level && !startingNode.HasAsParent(result) && _ExpressionTree.IsExpanded(result)))
			{
				result = FindMostRightChild(result);
			}
			return result ?? visitingNode;
		}
		private ExpressionTreeNode FindRightSibling(ExpressionTreeNode node)
		{
			return FindRightSiblingCore(node, node);
		}
		/// <summary>
		/// Mirror of the left search: nearest child starting after the visiting node, climbing when
		/// none exists, then descending through leftmost children.
		/// </summary>
		private ExpressionTreeNode FindRightSiblingCore(ExpressionTreeNode startingNode, ExpressionTreeNode visitingNode)
		{
			if(visitingNode == null)
			{
				return startingNode;
			}
			IEnumerable<ExpressionTreeNode> childNodes = GetDirectFocusableChildren(visitingNode.Parent);
			ExpressionTreeNode result = null;
			foreach(ExpressionTreeNode childNode in childNodes)
			{
				if(!childNode.Range.StartsAfter(visitingNode.Range))
				{
					continue;
				}
				if(result != null)
				{
					if(!childNode.Range.EndsBefore(result.Range))
					{
						continue;
					}
				}
				result = childNode;
			}
			if(result == null)
			{
				result = FindRightSiblingCore(startingNode, visitingNode.Parent);
			}
			while((result != null && result.Level < startingNode.Level && !startingNode.HasAsParent(result) && _ExpressionTree.IsExpanded(result)))
			{
				result = FindMostLeftChild(result);
			}
			return result;
		}
		private IEnumerable<ExpressionTreeNode> GetDirectFocusableChildren(ExpressionTreeNode node)
		{
			return _ExpressionTree.GetDirectFocusableChildren(node);
		}
		/// <summary>
		/// Climbs from first until one node is an ancestor of the other. Example: for siblings A
		/// and B under P, the call repeats with P and B, and since B HasAsParent P, P is returned.
		/// Nodes with no shared ancestor end with first null and give null.
		/// </summary>
		private ExpressionTreeNode FindCommonParent(ExpressionTreeNode first, ExpressionTreeNode second)
		{
			if(first == null || second == null)
			{
				return null;
			}
			if(first == second)
			{
				return first;
			}
			if(first.HasAsParent(second))
			{
				return second;
			}
			if(second.HasAsParent(first))
			{
				return first;
			}
			return FindCommonParent(first.Parent, second);
		}
		/// <summary>
		/// Example: moving down from P to its child C, P is the common ancestor, so the clearing
		/// loop does not run and P would stay Focused; the last block turns it into ChildFocused.
		/// </summary>
		private void UpdateFocusInNodes(ExpressionTreeNode oldFocused, ExpressionTreeNode newFocused)
		{
			ExpressionTreeNode commonParent = FindCommonParent(oldFocused, newFocused);
			if(oldFocused != null)
			{
				for(ExpressionTreeNode node = oldFocused; node != commonParent; node = node.Parent)
				{
					node.Focus = ExpressionTreeNodeFocus.NotFocused;
				}
			}
			if(newFocused != null)
			{
				newFocused.Focus = ExpressionTreeNodeFocus.Focused;
				ExpressionTreeNode parent = newFocused.Parent;
				// When the new node is the common ancestor, its parents would never meet it and
				// the walk would run up to null.
				if(newFocused != commonParent)
				{
					while(parent != commonParent)
					{
						parent.Focus = ExpressionTreeNodeFocus.ChildFocused;
						parent = parent.Parent;
					}
				}
			}
			if(commonParent != null)
			{
				if(commonParent != newFocused)
				{
					if(commonParent.Focus != ExpressionTreeNodeFocus.ChildFocused)
					{
						commonParent.Focus = ExpressionTreeNodeFocus.ChildFocused;
					}
				}
			}
		}
		private bool IsFocused(ExpressionTreeNode node)
		{
			if(node == null)
			{
				return false;
			}
			return node.Focus == ExpressionTreeNodeFocus.Focused;
		}
	}
}
