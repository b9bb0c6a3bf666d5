/*
 * Uses the same lazy painter scheme with ZenmeRixTreeListNodePainter and an ImageCollectionBase.
 * The base drawing calls BuildPainter, and GetPainter builds the painter once from DisplayText,
 * Icons and IconIndex, then reuses the cached _Painter.
 */
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.Utils;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// Abstract class that gives access to the treelistnode drawing. 
	/// </summary>
	public abstract class ZenmeRixAbstactTreeListNodeTag : AbstractTreeListNodeTagBase {
		ImageCollectionBase _Icons;

		public ZenmeRixAbstactTreeListNodeTag(TreeListNode treeNode)
			: base(treeNode) {
		}

		protected virtual ZenmeRixTreeListNodePainter CreatePainter() {
			ZenmeRixTreeListNodePainter Painter = new ZenmeRixTreeListNodePainter(DisplayText);
			// A null Icons is not assigned, so the painter keeps whatever icon collection it was
			// created with.
			if (Icons != null)
				Painter.Icons = Icons;
			Painter.IconIndex = IconIndex;
			return Painter;
		}
		protected override TreeListNodePainterBase BuildPainter() {
			return GetPainter();
		}

		public ZenmeRixTreeListNodePainter GetPainter() {
			if (_Painter == null)
				_Painter = CreatePainter();
			return _Painter as ZenmeRixTreeListNodePainter;
		}

		public ImageCollectionBase Icons {
			get { return _Icons; }
			set { _Icons = value; }
		}
	}
}
