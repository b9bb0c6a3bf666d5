// Stand-in for the control suite's paint style of bars (not served by any registry): the draw
// parameters its bars and menus use.
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraBars {
	public class BarManagerPaintStyle {
		public BarDrawParameters DrawParameters { get; } = new BarDrawParameters();
	}
}
