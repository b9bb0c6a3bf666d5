// Stand-in for the control suite's view info of a link (not served by any registry): where the
// link stands in its control.
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo {
	public class BarLinkViewInfo {
		public BarLinkViewInfo(BarItemLink link, Rectangle bounds) {
			Link = link;
			Bounds = bounds;
		}
		public BarItemLink Link { get; private set; }
		public Rectangle Bounds { get; private set; }
		public BarLinkRectangles Rects { get; } = new BarLinkRectangles();
	}
}
