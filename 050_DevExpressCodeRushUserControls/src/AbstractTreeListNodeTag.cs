/*
 * Builds, once per tag, the painter the base class uses to draw a node: BuildPainter goes through
 * GetPainter, which fills the shared _Painter field from DisplayText, Icons and IconIndex on first
 * use and returns that same painter afterwards.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// Abstract class that gives access to the treelistnode drawing. 
	/// </summary>
	public abstract class AbstractTreeListNodeTag : AbstractTreeListNodeTagBase {
		ImageList _Icons;

		public AbstractTreeListNodeTag(TreeListNode treeNode)
			: base(treeNode) {
		}

		protected virtual TreeListNodePainter CreatePainter() {
			TreeListNodePainter Painter = new TreeListNodePainter(DisplayText);
			Painter.Icons = Icons;
			Painter.IconIndex = IconIndex;
			return Painter;
		}
		protected override TreeListNodePainterBase BuildPainter() {
			return GetPainter();
		}

		public TreeListNodePainter GetPainter() {
			// Icons or IconIndex changed after the first draw do not reach the cached painter.
			if (_Painter == null)
				_Painter = CreatePainter();
			return _Painter as TreeListNodePainter;
		}

		public ImageList Icons {
			get { return _Icons; }
			set { _Icons = value; }
		}
	}
}
