/*
 * Links tree list nodes to tag objects kept in each node's Tag and routes tree list events to
 * them. The static helpers take event args or a node, cast Tag to this base type, and do nothing
 * when the args, the node or the tag is missing. For drawing, the subclass supplies a painter,
 * which takes its colours from the cell appearance, draws into the cell bounds and marks the event
 * handled. State image indexes also come from the subclass, and a negative index leaves the node
 * unchanged.
 */
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// Abstract class that gives access to the treelistnode drawing. 
	/// </summary>
	public abstract class AbstractTreeListNodeTagBase {
		TreeListNode _TreeNode;
		protected TreeListNodePainterBase _Painter;

		public AbstractTreeListNodeTagBase(TreeListNode treeNode) {
			_TreeNode = treeNode;
		}

		protected virtual void PaintTreeListNode(CustomDrawNodeCellEventArgs args) {
			if (args == null)
				return;

			TreeListNodePainterBase Painter = BuildPainter();
			if(Painter == null)
				return;

			Painter.UseColorsFromAppearance(args.Appearance);
			bool Focused = args.Focused;
			Painter.Draw(args.Graphics, args.Bounds, Focused);
			// Handled is set only after drawing, so when BuildPainter gives null the tree list
			// still draws the cell its own way.
			args.Handled = true;
		}
		/// <summary>
		/// Empty here, so CalcNodeHeight has no effect unless a subclass overrides it.
		/// </summary>
		protected virtual void CalculateNodeHeight(CalcNodeHeightEventArgs args) {
		}

		public static int GetStateImageIndex(TreeListNode node) {
			if (node == null)
				return -1;
			AbstractTreeListNodeTagBase Tag = node.Tag as AbstractTreeListNodeTagBase;
			if (Tag == null)
				return -1;
			return Tag.StateImageIndex;
		}
		public static void UpdateStateImageIndex(TreeListNode node) {
			int index = GetStateImageIndex(node);
			if (index < 0)
				return;
			node.StateImageIndex = index;
		}
		public static void UpdateStateImageIndex(GetStateImageEventArgs args) {
			int index = GetStateImageIndex(args.Node);
			if (index < 0)
				return;
			args.NodeImageIndex = index;
		}

		public static void DrawTreeListNode(CustomDrawNodeCellEventArgs args) {
			if (args == null || args.Node == null)
				return;
			AbstractTreeListNodeTagBase Tag = args.Node.Tag as AbstractTreeListNodeTagBase;
			if (Tag == null)
				return;
			Tag.PaintTreeListNode(args);
		}
		public static void CalcNodeHeight(CalcNodeHeightEventArgs args) {
			if (args == null || args.Node == null)
				return;
			AbstractTreeListNodeTagBase Tag = args.Node.Tag as AbstractTreeListNodeTagBase;
			if (Tag == null)
				return;
			Tag.CalculateNodeHeight(args);
		}

		protected abstract TreeListNodePainterBase BuildPainter();
		public virtual int IconIndex { get { return -1; } }

		public abstract int StateImageIndex { get; }
		public abstract string DisplayText { get; }

		public TreeListNode TreeNode {
			get { return _TreeNode; }
			set { _TreeNode = value; }
		}
	}
}
