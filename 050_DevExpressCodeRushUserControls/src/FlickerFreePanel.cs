using System.Windows.Forms;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// A panel that paints through a back buffer, so that drawing on it does not flicker.
	/// </summary>
	public class FlickerFreePanel : Panel {
		public FlickerFreePanel() {
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}
	}
}
