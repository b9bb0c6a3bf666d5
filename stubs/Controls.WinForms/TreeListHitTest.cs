// Stand-in for the Windows Forms control suite that can't be had: what the tree list's view info
// finds under a point, with the row it falls in.
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	public class TreeListHitTest : TreeListHitInfo {
		/// <summary>The row under the point; null outside the rows.</summary>
		public RowInfo RowInfo { get; internal set; }
	}
}
