/*
 * Builds a closed WPF polygon path from a sequence of points. The first point becomes the figure's
 * start and each later point a stroked line segment. The figure is marked closed, so the last
 * point joins back to the first.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;

namespace DevExpress.ZenmeRix.MefComponents.Helpers {
	public class GeometryHelper {
		public PathGeometry CreatePolygonGeometry(IEnumerable<Point> points) {
			PathFigure figure = CreatePolygonFigure(points);
			return new PathGeometry(new PathFigureCollection() { figure });
		}
		public PathFigure CreatePolygonFigure(IEnumerable<Point> points) {
			Point startPoint;
			PathSegmentCollection segments = CreatePolygonSegments(points, out startPoint);
			return new PathFigure(startPoint, segments, true);
		}
		/// <summary>
		/// Enumerates the points once; with no points the start stays at (0,0) and the collection
		/// is empty, and with one point there are no segments.
		/// </summary>
		public PathSegmentCollection CreatePolygonSegments(IEnumerable<Point> points, out Point startPoint) {
			bool first = true;
			startPoint = new Point();
			PathSegmentCollection result = new PathSegmentCollection();
			foreach(Point point in points) {
				if(first) {
					first = false;
					startPoint = point;
				}
				else {
					result.Add(new LineSegment(point, true));
				}
			}
			return result;
		}
	}
}
