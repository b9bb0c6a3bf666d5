// Stand-in for the Windows Forms control suite that can't be had: the tree list row's indicator cell
// (the References window, 019, sizes its column past it).
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo {
	public partial class RowInfo {
		/// <summary>The row's indicator cell at its left edge (empty bounds while the tree shows no indicator).</summary>
		public IndicatorInfo IndicatorInfo {
			get {
				TreeList tree = Node == null ? null : Node.TreeList;
				int width = tree == null ? 0 : tree.ViewInfo.ViewRects.IndicatorWidth;
				return new IndicatorInfo(width > 0 ? new Rectangle(Bounds.X, Bounds.Y, width, Bounds.Height) : Rectangle.Empty);
			}
		}
	}

	/// <summary>Where a row's indicator cell is painted.</summary>
	public class IndicatorInfo {
		internal IndicatorInfo(Rectangle bounds) { Bounds = bounds; }
		public Rectangle Bounds { get; private set; }
	}
}
