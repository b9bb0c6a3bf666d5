using System;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// The head of an arrow drawn at the end of a line or curve.
	/// </summary>
	public static class ArrowCapHelper {
		const double CapLength = 8d;
		const double CapHalfWidth = 4d;

		/// <summary>
		/// The triangle whose tip is the end point and which points along the direction from
		/// <paramref name="from"/> to <paramref name="to"/>: tip, then the two corners of its base,
		/// CapLength back from the tip. A zero-length direction points right.
		/// </summary>
		public static List<Point> CalculateArrowCap(Point from, Point to) {
			double dx = to.X - from.X;
			double dy = to.Y - from.Y;
			double length = Math.Sqrt(dx * dx + dy * dy);
			if (length == 0d) {
				dx = 1d;
				dy = 0d;
			}
			else {
				dx /= length;
				dy /= length;
			}
			double baseX = to.X - dx * CapLength;
			double baseY = to.Y - dy * CapLength;
			return new List<Point> {
				to,
				new Point(baseX - dy * CapHalfWidth, baseY + dx * CapHalfWidth),
				new Point(baseX + dy * CapHalfWidth, baseY - dx * CapHalfWidth)
			};
		}
	}
}
