/*
 * Base class for actions defined by a sequence of points. It stores the sequence as given, exposes
 * it to subclasses, and computes its bounding box by enumerating it.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	internal abstract class PointsDrawingAction : DrawingAction {
		private IEnumerable<Point> _Points;
		public PointsDrawingAction(IEnumerable<Point> points) {
			_Points = points;
		}
		/// <summary>
		/// The first point seeds a zero-size rectangle. Each later point pushes the left or top
		/// edge outward, or widens past the right or bottom edge. Points (2,5), (0,8), (4,1) give
		/// (0,5) sized 2 by 3, then (0,1) sized 4 by 7. With no points, the result is Rect.Empty.
		/// </summary>
		public override Rect GetBounds(Size size) {
			Rect temp = Rect.Empty;
			foreach(var point in _Points) {
				if(temp.IsEmpty)
					temp = new Rect(point, new Size(0.0f, 0.0f));
				else {
					if(temp.Left > point.X) {
						temp.Width += temp.Left - point.X;
						temp.X = point.X;
					} else if(temp.Right < point.X)
						temp.Width += point.X - temp.Right;
					if(temp.Top > point.Y) {
						temp.Height += temp.Top - point.Y;
						temp.Y = point.Y;
					} else if(temp.Bottom < point.Y)
						temp.Height += point.Y - temp.Bottom;
				}
			}
			return temp;
		}
		public IEnumerable<Point> Points {
			get { return _Points; }
		}
	}
}
