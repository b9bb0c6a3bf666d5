// Stand-in for the control suite's bar draw parameters (not served by any registry): the sizes
// popup forms are drawn with.
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo {
	public class BarDrawParameters {
		public Size PopupBorderSize { get; set; } = new Size(1, 1);
		public int PopupContentIndent { get; set; } = 1;
	}
}
