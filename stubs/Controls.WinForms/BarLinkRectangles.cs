// Stand-in for the control suite's rectangles of a link (not served by any registry): the extra
// rectangles drawn beside it, such as the separator above a group.
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo {
	public class BarLinkRectangles {
		public List<RectInfo> ExtRectangles { get; } = new List<RectInfo>();
	}
}
