// Stand-in for the control suite's extra rectangle of a link (not served by any registry).
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo {
	public class RectInfo {
		public RectInfo(RectInfoType type, Rectangle rect) {
			Type = type;
			Rect = rect;
		}
		public RectInfoType Type { get; private set; }
		public Rectangle Rect { get; private set; }
	}
}
