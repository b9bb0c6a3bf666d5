/*
 * Records a drawing path as a series of Bézier segments. Each segment keeps its own copy of the
 * points it was given, so later changes to the caller's array do not reach it. Segments are
 * enumerated in the order they were added.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Adornments {
	public class AdornmentGraphicsPath {
		List<AdornmentBezierPoints> _Beziers;
		public AdornmentGraphicsPath() {
			_Beziers = new List<AdornmentBezierPoints>();
		}
		public void AddBeziers(Point[] points) {
			_Beziers.Add(new AdornmentBezierPoints(points));
		}
		public IEnumerable<AdornmentBezierPoints> Beziers { get { return _Beziers; } }
	}

	public class AdornmentBezierPoints {
		List<Point> _Points;
		public AdornmentBezierPoints(IEnumerable<Point> points) {
			_Points = new List<Point>(points);
		}
		public IEnumerable<Point> Points { get { return _Points; } }
	}
}
