using System;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Base.Drawing {
	/// <summary>
	/// Turning points about a pivot, as the adornment painters bend their arrows.
	/// </summary>
	public static class PointExtensions {
		/// <summary>
		/// The point turned about the pivot by the angle in degrees (clockwise on screen, where y
		/// grows downwards).
		/// </summary>
		public static Point Rotate(this Point pivot, Point point, double degrees) {
			return pivot.RotateAndExtend(point, 1d, degrees);
		}

		/// <summary>
		/// The point turned about the pivot by the angle in degrees, with its distance from the
		/// pivot multiplied by the given factor.
		/// </summary>
		public static Point RotateAndExtend(this Point pivot, Point point, double multiplier, double degrees) {
			double radians = degrees * Math.PI / 180d;
			double cos = Math.Cos(radians);
			double sin = Math.Sin(radians);
			double dx = (point.X - pivot.X) * multiplier;
			double dy = (point.Y - pivot.Y) * multiplier;
			return new Point(pivot.X + dx * cos - dy * sin, pivot.Y + dx * sin + dy * cos);
		}
	}
}
