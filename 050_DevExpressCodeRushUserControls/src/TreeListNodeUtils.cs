/*
 * Helpers for a tree list control: they find or list nodes depth-first, expand or collapse whole
 * subtrees, tell whether expand-all or collapse-all would change anything, and read the skin's
 * selection color. Single-node and collection expand or collapse calls go through the recursive
 * SetExpandedState, which reaches every descendant. Searches check each node before its children,
 * in collection order.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.Skins;
using System.Drawing;

namespace DevExpress.CodeRush.UserControls {
	public static class TreeListNodeUtils {
		/// <summary>
		/// Sets the expanded flag on node and every descendant. The excluded node and its subtree
		/// are skipped, and a node that excluded.HasAsParent reports as its parent keeps its state.
		/// Every caller here passes null, so nothing is skipped.
		/// </summary>
		static void SetExpandedState(TreeListNode node, bool expanded, TreeListNode excluded) {
			if(node == null || node == excluded)
				return;
			if(excluded == null || !excluded.HasAsParent(node))
				node.Expanded = expanded;
			if(node.Nodes != null)
				foreach(TreeListNode item in node.Nodes)
					SetExpandedState(item, expanded, excluded);
		}
		/// <summary>
		/// Sets addExpandAll when any node with children is collapsed and addCollapseAll when any
		/// is expanded. It also looks inside collapsed subtrees. The flags are only ever set to
		/// true, so the caller must start them at false.
		/// </summary>
		static void GetExpandAndCollapseAll(ref bool addExpandAll, ref bool addCollapseAll, TreeListNodes nodes) {
			if(addCollapseAll && addExpandAll)
				return;
			foreach(TreeListNode node in nodes) {
				if(node.HasChildren) {
					if(node.Expanded)
						addCollapseAll = true;
					else
						addExpandAll = true;
					// Both answers are known, so there is no need to scan further.
					if(addCollapseAll && addExpandAll)
						return;
					GetExpandAndCollapseAll(ref addExpandAll, ref addCollapseAll, node.Nodes);
					if(addCollapseAll && addExpandAll)
						return;
				}
			}
		}
		/// <summary>
		/// Follows FirstNode down and returns the deepest first descendant, or node itself if it
		/// has no children.
		/// </summary>
		public static TreeListNode GetLeafNode(TreeListNode node) {
			if(node == null)
				return null;
			TreeListNode result = node;
			while(result.FirstNode != null)
				result = result.FirstNode;
			return result;
		}
		public static IEnumerable<TreeListNode> GetNodes(TreeList treeList, Predicate<TreeListNode> predicate) {
			return GetNodes(treeList.Nodes, predicate);
		}
		/// <summary>
		/// Yields nodes lazily in pre-order, and a null predicate yields every node. For a root A
		/// with children B and C, the order is A, B, C.
		/// </summary>
		public static IEnumerable<TreeListNode> GetNodes(TreeListNodes nodes, Predicate<TreeListNode> predicate) {
			if(nodes == null)
				yield break;
			foreach(TreeListNode node in nodes){
				if(predicate == null || predicate(node))
					yield return node;
				IEnumerable<TreeListNode> innerNodes = GetNodes(node.Nodes, predicate);
				if(innerNodes != null) {
					foreach(TreeListNode innerNode in innerNodes)
						yield return innerNode;
				}
			}
		}
		public static TreeListNode FindNode(TreeList treeList,Predicate<TreeListNode> predicate) {
			if(treeList == null)
				return null;
			return FindNode(treeList.Nodes, predicate);
		}
		/// <summary>
		/// Returns the first match in pre-order. A null predicate returns null here, while GetNodes
		/// treats it as matching every node.
		/// </summary>
		public static TreeListNode FindNode(TreeListNodes nodes, Predicate<TreeListNode> predicate) {
			if(predicate == null)
				return null;
			foreach(TreeListNode node in nodes) {
				if(predicate(node))
					return node;
				TreeListNode foundNode = FindNode(node.Nodes, predicate);
				if(foundNode != null)
					return foundNode;
			}
			return null;
		}
		public static void CollapseAllNodes(TreeList treeList) {
			if(treeList == null)
				return;
			treeList.CollapseAll();
		}
		public static void ExpandAllNodes(TreeList treeList) {
			if(treeList == null)
				return;
			treeList.ExpandAll();
		}
		public static void CollapseNode(TreeListNode node) {
			if(node == null)
				return;
			SetExpandedState(node, false, null);
		}
		public static void ExpandNode(TreeListNode node) {
			if(node == null)
				return;
			SetExpandedState(node, true, null);
		}
		public static void CanExpandAllOrCollapseAll(TreeListNodes nodes, out bool canExpandAll, out bool canCollapseAll) {
			// Both flags start false, so the result reflects only these nodes.
			canCollapseAll = false;
			canExpandAll = false;
			GetExpandAndCollapseAll(ref canExpandAll, ref canCollapseAll, nodes);
		}
		public static void ExpandNodes(TreeListNodes nodes) {
			if(nodes != null)
				foreach(TreeListNode node in nodes) {
					SetExpandedState(node, true, null);
				}
		}
		public static void CollapseNodes(TreeListNodes nodes) {
			if(nodes != null)
				foreach(TreeListNode node in nodes) {
					SetExpandedState(node, false, null);
				}
		}
		/// <summary>
		/// Returns LightCyan when the skin, its selection element or that element's color is
		/// missing.
		/// </summary>
		public static Color GetSelectionColor(TreeList treeList) { 
			Skin skin = DevExpress.ZenmeRix.Controls.Skins.CommonSkins.GetSkin(treeList.LookAndFeel);
			if(skin == null)
				return Color.LightCyan;
			SkinElement selectionElement = skin[CommonSkins.SkinSelection];
			if(selectionElement == null)
				return Color.LightCyan;
			SkinColor color = selectionElement.Color;
			if(color == null)
				return Color.LightCyan;
			return color.BackColor;
		}
	}
}
