using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Helpers {
	/// <summary>
	/// The outlines of the parts of the arrow that the platforms draw, laid along +X: the spike
	/// (the shaft) from the start point, then chevrons and the closing triangle, each ending with
	/// its tip at the point it is given. Each outline is one closed polygon.
	/// </summary>
	public static class ShapeHelper {
		/// <summary>
		/// The shaft: a thin wedge from a point at the start to a base of a third of its length at
		/// the far end.
		/// </summary>
		public static Point[] GetSpikeShapeCoordinates(Point start, float sideLength) {
			double halfBase = sideLength / 6d;
			return new Point[] {
				start,
				new Point(start.X + sideLength, start.Y - halfBase),
				new Point(start.X + sideLength, start.Y + halfBase)
			};
		}

		/// <summary>
		/// A chevron "&gt;" of the given height, its tip at the given point and its arms reaching
		/// back by the height.
		/// </summary>
		public static Point[] GetPointerShapeCoordinates(Point tip, float height) {
			double half = height / 2d;
			return new Point[] {
				new Point(tip.X - height, tip.Y - half),
				new Point(tip.X - half, tip.Y - half),
				tip,
				new Point(tip.X - half, tip.Y + half),
				new Point(tip.X - height, tip.Y + half),
				new Point(tip.X - half, tip.Y)
			};
		}

		/// <summary>
		/// The closing triangle of the given height, its tip at the given point.
		/// </summary>
		public static Point[] GetArrowTriangleCoordinates(Point tip, float height) {
			double half = height / 2d;
			return new Point[] {
				new Point(tip.X - height, tip.Y - half),
				tip,
				new Point(tip.X - height, tip.Y + half)
			};
		}
	}
}
