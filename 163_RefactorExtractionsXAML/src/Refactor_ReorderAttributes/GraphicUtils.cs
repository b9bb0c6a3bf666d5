using System.Drawing;

namespace Refactor_ReorderAttributes {
	/// <summary>
	/// Bitmap and rectangle helpers of the reorder animation (the ones 162's Reorder Parameters
	/// has in its GraphicUtils, which this part does not reference).
	/// </summary>
	public static class GraphicUtils {
		/// <summary>A deep copy of the bitmap in Format24bppRgb (no alpha channel).</summary>
		public static Bitmap CopyBitmap(Bitmap bm) {
			return bm.Clone(new Rectangle(0, 0, bm.Width, bm.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
		}
		/// <summary>The point relative to (left, top).</summary>
		public static Point CorrectPoint(Point correctPoint, int left, int top) {
			return new Point(correctPoint.X - left, correctPoint.Y - top);
		}
		/// <summary>
		/// The rectangle relative to (left, top), clipped of whatever falls left of or above it.
		/// </summary>
		public static Rectangle CorrectRectangle(Rectangle rect, int left, int top) {
			Size size = rect.Size;
			int x = rect.X - left;
			int y = rect.Y - top;
			if (x < 0) {
				size.Width += x;
				x = 0;
			}
			if (y < 0) {
				size.Height += y;
				y = 0;
			}
			return new Rectangle(new Point(x, y), size);
		}
	}
}
