/*
 * Rectangle helpers: offsets that center a span of a given size inside a rectangle, and copies
 * enlarged toward the left or top by moving that edge outward.
 */
using System.Drawing;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils {
	public class RectUtils {
		public static int GetTopCentralPoint(int height, Rectangle r) {
			return r.Top + (r.Height - height) / 2;
		}
		public static int GetLeftCentralPoint(int width, Rectangle r) {
			return r.Left + (r.Width - width) / 2;
		}
		public static Rectangle IncreaseFromLeft(Rectangle r, int size) {
			r.X -= size;
			r.Width += size;
			return r;
		}
		public static Rectangle IncreaseFromTop(Rectangle r, int size) {
			r.Y -= size;
			r.Height += size;
			return r;
		}
	}
}
