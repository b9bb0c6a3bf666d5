namespace DevExpress.CodeRush.Core
{
	using System;
	using System.Drawing;

	/// <summary>
	/// Plane geometry on GDI points.
	/// </summary>
	public static class GdiMath2D
	{
		/// <summary>
		/// The point at the given distance from the start, on the way to the target.
		/// </summary>
		public static PointF MovePointTo(PointF start, PointF target, float distance)
		{
			double dx = target.X - start.X;
			double dy = target.Y - start.Y;
			double length = Math.Sqrt(dx * dx + dy * dy);
			if (length == 0)
				return start;
			return new PointF((float)(start.X + dx * distance / length), (float)(start.Y + dy * distance / length));
		}

		/// <summary>
		/// The point turned about the pivot by the angle in degrees (clockwise on screen).
		/// </summary>
		public static PointF RotatePoint(PointF pivot, PointF point, float angle)
		{
			double radians = angle * Math.PI / 180.0;
			double cos = Math.Cos(radians);
			double sin = Math.Sin(radians);
			double dx = point.X - pivot.X;
			double dy = point.Y - pivot.Y;
			return new PointF((float)(pivot.X + dx * cos - dy * sin), (float)(pivot.Y + dx * sin + dy * cos));
		}
	}
}
