// Stand-in for the Windows Forms control suite that can't be had: what a tree list cell's tool tip is about.
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	/// <summary>The cell (node and column) a tool tip is shown for.</summary>
	public class TreeListCellToolTipInfo {
		public TreeListCellToolTipInfo(TreeListNode node, TreeListColumn column, object value) {
			Node = node; Column = column; Value = value;
		}
		public TreeListNode Node { get; private set; }
		public TreeListColumn Column { get; private set; }
		public object Value { get; private set; }
		public override bool Equals(object obj) {
			TreeListCellToolTipInfo other = obj as TreeListCellToolTipInfo;
			return other != null && other.Node == Node && other.Column == Column;
		}
		public override int GetHashCode() {
			return (Node == null ? 0 : Node.GetHashCode()) ^ (Column == null ? 0 : Column.GetHashCode());
		}
	}
}
