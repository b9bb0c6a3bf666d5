/*
 * Draws selection highlights and direction arrows onto a drawing surface in two styles, chosen by
 * isCorrectRect. When it is true, one rounded rectangle spans the whole selection. When it is
 * false, two corner brackets mark the selection's start and end. The static constructor fixes the
 * pixel sizes and builds two arrow triangle templates; each arrow draw shifts a copy of a template
 * to its anchor point. DrawSelectionBox can add fainter frames around the first one, each drawn
 * one pixel further out, because every frame call grows the bounds it was given by ref. The
 * PaintFocused and PaintUnfocused overloads that take a rectangle feed DrawSelectionBox.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using ComponentModel = System.ComponentModel;

namespace DevExpress.CodeRush.PlugInCore {
	public class TextHighlighter {
		/// <summary>
		/// Vertical distance between a Bezier arrow's end point and its two control points, which
		/// bends the curve up or down.
		/// </summary>
		internal const int INT_BezierHOffset = 3;
		/// <summary>
		/// Pixel sizes shared by every drawing method, all set once in the static constructor.
		/// </summary>
		private static int _ArrowLineLength;
		private static int _SelectorHeight;
		private static int _ArrowHStep;
		private static int _ArrowLength;
		private static int _ArrowLineWidth;
		private static int _ArrowHeight;
		private static int _ArrowInner;
		/// <summary>
		/// Arrow triangle templates with the tip area near the origin; they are never changed after
		/// construction, only copied with an offset.
		/// </summary>
		private static IEnumerable<Point> _ForwardArrowPolygonPoints;
		private static IEnumerable<Point> _BackwardArrowPolygonPoints;

		static TextHighlighter() {
			// These sizes must be assigned before the two template builders below run, because the
			// templates are computed from _ArrowLength, _ArrowHeight and _ArrowInner.
			_ArrowHStep = 3;
			_ArrowLineLength = 16;
			_ArrowLength = 6;
			_ArrowHeight = 3;
			_ArrowLineWidth = 1;
			_ArrowInner = 2;
			_SelectorHeight = 10;
			CalculateForwardArrowPolygonPoints();
			CalculateBackArrowPolygonPoints();
		}
		static void ExpandRects(ref Rect start, ref Rect end) {
			// If either rectangle sits at the origin, neither one is grown.
			if (start.Location.IsZero || end.Location.IsZero) {
				return;
			}
			// Left and top move out by one while width and height grow by one, so only the outer
			// top and left edges of the start bracket move and its right and bottom stay put; the
			// end rectangle instead grows to the right and down.
			start = new Rect(start.Left - 1, start.Top - 1, start.Width + 1, start.Height + 1);
			end = new Rect(end.Left, end.Top, end.Width + 1, end.Height + 1);
		}
		/// <summary>
		/// Builds the triangle (0,0), (6,3), (2,3) with the current sizes.
		/// </summary>
		static void CalculateForwardArrowPolygonPoints() {
			List<Point> points = new List<Point>();
			points.Add(new Point(0, 0));
			points.Add(new Point(_ArrowLength, _ArrowHeight));
			points.Add(new Point(_ArrowInner, _ArrowHeight));
			_ForwardArrowPolygonPoints = points;
		}
		/// <summary>
		/// Builds the triangle (0,0), (4,0), (6,3) with the current sizes.
		/// </summary>
		static void CalculateBackArrowPolygonPoints() {
			List<Point> points = new List<Point>();
			points.Add(new Point(0, 0));
			points.Add(new Point(_ArrowLength - _ArrowInner, 0));
			points.Add(new Point(_ArrowLength, _ArrowHeight));
			_BackwardArrowPolygonPoints = points;
		}
		static IEnumerable<Point> CreateForwardArrowPolygonPoints(Point p) {
			return TranslatePolygon(_ForwardArrowPolygonPoints, p.X, p.Y);
		}
		static IEnumerable<Point> CreateBackArrowPolygonPoints(Point p) {
			return TranslatePolygon(_BackwardArrowPolygonPoints, p.X, p.Y);
		}
		/// <summary>
		/// With isCorrectRect the 16-pixel line ends at endBoundsPoint.X, 3 pixels above the start
		/// point. For start (100,50) and end (200,70) the line runs from (184,47) to (200,47), and
		/// the triangle lands at (194,44), (200,47), (196,47), its point at the line's right end.
		/// Otherwise the same shape hangs off the start point's X instead.
		/// </summary>
		static void DrawForwardDirectArrow(IDrawingSurface context, ColorProperty colorProperty, bool isCorrectRect, Point startBoundsPoint, Point endBoundsPoint) {
			Point arrowPoint;
			Point lineBegin; 
			Point lineEnd; 
			if (isCorrectRect) {
				arrowPoint = new Point(endBoundsPoint.X - _ArrowLength, startBoundsPoint.Y - (_ArrowHStep + _ArrowHeight));
				lineBegin = new Point(endBoundsPoint.X - _ArrowLineLength, startBoundsPoint.Y - _ArrowHStep);
				lineEnd = new Point(endBoundsPoint.X, startBoundsPoint.Y - _ArrowHStep);
			} else {
				arrowPoint = new Point(startBoundsPoint.X + _ArrowLineLength - _ArrowLength, startBoundsPoint.Y - (_ArrowHStep + _ArrowHeight));
				lineBegin = new Point(startBoundsPoint.X, startBoundsPoint.Y - _ArrowHStep);
				lineEnd = new Point(startBoundsPoint.X + _ArrowLineLength, startBoundsPoint.Y - _ArrowHStep);
			}

			IEnumerable<Point> points = CreateForwardArrowPolygonPoints(arrowPoint);
			context.DrawPolygon(colorProperty, colorProperty, points);
			context.DrawLine(colorProperty, lineBegin, lineEnd);
		}
		static void DrawBackDirectArrow(IDrawingSurface context, ColorProperty colorProperty, bool isCorrectRect, Point startBoundsPoint, Point endBoundsPoint) {
			Point arrowPoint;
			Point lineBegin; 
			Point lineEnd; 
			// Back arrows sit 3 pixels below the end point, while forward arrows sit above the
			// start point, so a Middle selector does not overlap the two.
			double y = endBoundsPoint.Y + _ArrowHStep;
			IEnumerable<Point> points;
			if (isCorrectRect) {
				// The triangle anchor and the line's start are the same point, so the arrow head
				// sits at the left end of the line.
				arrowPoint = new Point(startBoundsPoint.X, y);
				lineBegin = new Point(startBoundsPoint.X, y);
				lineEnd = new Point(startBoundsPoint.X + _ArrowLineLength, y);
			} else {
				// For the bracket style the line ends at the end point's X. The arrow is then
				// anchored 16 pixels to its left.
				double x = endBoundsPoint.X - _ArrowLineLength;
				arrowPoint = new Point(x, y);
				lineBegin = new Point(x, y);
				lineEnd = new Point(endBoundsPoint.X, y);
			}

			points = CreateBackArrowPolygonPoints(arrowPoint);
			context.DrawPolygon(colorProperty, colorProperty, points);
			context.DrawLine(colorProperty, lineBegin, lineEnd);
		}
		/// <summary>
		/// Returns a new list, so the shared templates keep their original coordinates across
		/// draws.
		/// </summary>
		static IEnumerable<Point> TranslatePolygon(IEnumerable<Point> points, double offsetX, double offsetY) {
			List<Point> result = new List<Point>();
			foreach (Point p in points) {
				Point bias = new Point(p.X + offsetX, p.Y + offsetY);
				result.Add(bias);
			}
			return result;
		}
		/// <summary>
		/// The sizes are ints, so half is 8 and third is 16 / 3 = 5, making twoThird 10. With
		/// isCorrectRect and end X 200, start Y 50, the curve goes from (192,47) through controls
		/// (197,44) and (202,44) to (208,50). Otherwise it starts 3 pixels below the end point and
		/// the controls sit 3 pixels lower still, so the curve bows downward.
		/// </summary>
		static IEnumerable<Point> GetForwardBezierPoints(Point startBoundsPoint, Point endBoundsPoint, bool isCorrectRect) {
			Point start, controlPoint1, controlPoint2, end;
			double half = _ArrowLineLength / 2;
			double third = (_ArrowLineLength / 3);
			double twoThird = 2 * third;
			if (isCorrectRect) {
				start = new Point(endBoundsPoint.X - half, startBoundsPoint.Y - _ArrowHStep);
				double y = start.Y - TextHighlighter.INT_BezierHOffset;
				controlPoint1 = new Point(start.X + third, y);
				controlPoint2 = new Point(start.X + twoThird, y);
				end = new Point(endBoundsPoint.X + half, startBoundsPoint.Y);
			} else {
				start = new Point(endBoundsPoint.X - half, endBoundsPoint.Y + _ArrowHStep);
				double y = start.Y + TextHighlighter.INT_BezierHOffset;
				controlPoint1 = new Point(start.X + third, y);
				controlPoint2 = new Point(start.X + twoThird, y);
				end = new Point(endBoundsPoint.X + half, endBoundsPoint.Y);
			}
			List<Point> points = new List<Point>();
			points.Add(start);
			points.Add(controlPoint1);
			points.Add(controlPoint2);
			points.Add(end);

			return points;
		}
		/// <summary>
		/// This mirrors the forward curve around the start point's X. The controls step left by 5
		/// and 10, so the curve runs right to left. With isCorrectRect it bows downward below the
		/// end point's Y; otherwise it bows upward above the start point.
		/// </summary>
		static IEnumerable<Point> GetBackBezierPoints(Point startBoundsPoint, Point endBoundsPoint, bool isCorrectRect) {
			Point start, controlPoint1, controlPoint2, end;
			double half = _ArrowLineLength / 2;
			double third = (_ArrowLineLength / 3);
			double twoThird = 2 * third;
			if (isCorrectRect) {
				start = new Point(startBoundsPoint.X + half, endBoundsPoint.Y + _ArrowHStep);
				double y = start.Y + TextHighlighter.INT_BezierHOffset;
				controlPoint1 = new Point(start.X - third, y);
				controlPoint2 = new Point(start.X - twoThird, y);
				end = new Point(startBoundsPoint.X - half, endBoundsPoint.Y);
			} else {
				start = new Point(startBoundsPoint.X + half, startBoundsPoint.Y - _ArrowHStep);
				double y = start.Y - TextHighlighter.INT_BezierHOffset;
				controlPoint1 = new Point(start.X - third, y);
				controlPoint2 = new Point(start.X - twoThird, y);
				end = new Point(startBoundsPoint.X - half, startBoundsPoint.Y);
			}
			List<Point> points = new List<Point>();
			points.Add(start);
			points.Add(controlPoint1);
			points.Add(controlPoint2);
			points.Add(end);

			return points;
		}
		static void DrawForwardBezierArrow(IDrawingSurface context, ColorProperty colorProperty, bool isCorrectRect, Point startBoundsPoint, Point endBoundsPoint) {
			IEnumerable<Point> points = GetForwardBezierPoints(startBoundsPoint, endBoundsPoint, isCorrectRect);
			if (points == null) {
				return;
			}
			// The four points are start, control 1, control 2 and end, in that order.
			context.DrawBezierLineWithArrowCap(colorProperty, points);
		}
		static void DrawBackBezierArrow(IDrawingSurface context, ColorProperty colorProperty, bool isCorrectRect, Point startBoundsPoint, Point endBoundsPoint) {
			IEnumerable<Point> points = GetBackBezierPoints(startBoundsPoint, endBoundsPoint, isCorrectRect);
			if (points == null) {
				return;
			}
			context.DrawBezierLineWithArrowCap(colorProperty, points);
		}
		static void DrawForwardArrow(IDrawingSurface context, ColorProperty colorProperty, bool isCorrectRect, SelectorArrowType arrowType, Point startBoundsPoint, Point endBoundsPoint) {
			// Any arrow type other than Direct or Bezier draws nothing.
			switch (arrowType) {
				case SelectorArrowType.Direct:
					DrawForwardDirectArrow(context, colorProperty, isCorrectRect, startBoundsPoint, endBoundsPoint);
					break;
				case SelectorArrowType.Bezier:
					DrawForwardBezierArrow(context, colorProperty, isCorrectRect, startBoundsPoint, endBoundsPoint);
					break;
			}
		}
		static void DrawBackArrow(IDrawingSurface context, ColorProperty colorProperty, bool isCorrectRect, SelectorArrowType arrowType, Point startBoundsPoint, Point endBoundsPoint) {
			switch (arrowType) {
				case SelectorArrowType.Direct:
					DrawBackDirectArrow(context, colorProperty, isCorrectRect, startBoundsPoint, endBoundsPoint);
					break;
				case SelectorArrowType.Bezier:
					DrawBackBezierArrow(context, colorProperty, isCorrectRect, startBoundsPoint, endBoundsPoint);
					break;
			}
		}
		static void DrawPixel(IDrawingSurface context, ColorProperty color, double x, double y, float transparence) {
			context.DrawPixel(color, new Point(x, y), transparence);
		}
		/// <summary>
		/// Draws the two halves of a bracket frame. The start rectangle gets its top and left
		/// edges, and the end rectangle gets its bottom and right edges. Each half is joined by a
		/// diagonal that cuts the corner by radius. With makeFilling, single pixels are added at
		/// both ends of each diagonal. Afterwards both rectangles are grown through ExpandRects, so
		/// the next call draws one pixel further out.
		/// </summary>
		static void DrawFrame(IDrawingSurface context, ColorProperty color, float transparence, double radius, bool makeFilling, ref Rect start, ref Rect end) {
			context.DrawLine(color, new Point(start.Left + radius, start.Top), new Point(start.Right, start.Top), transparence);
			context.DrawLine(color, new Point(start.Left, start.Top + radius), new Point(start.Left, start.Bottom), transparence);
			context.DrawLine(color, new Point(start.Left, start.Top + radius), new Point(start.Left + radius, start.Top), transparence); // left-top corner
			context.DrawLine(color, new Point(end.Left, end.Bottom), new Point(end.Right - radius, end.Bottom), transparence);
			context.DrawLine(color, new Point(end.Right, end.Bottom - radius), new Point(end.Right, end.Top), transparence);
			context.DrawLine(color, new Point(end.Right, end.Bottom - radius), new Point(end.Right - radius, end.Bottom), transparence); // right-bottom corner
			if (makeFilling) {
				DrawPixel(context, color, start.Left, start.Top + radius, transparence);       // left-top corner
				DrawPixel(context, color, start.Left + radius, start.Top, transparence);       // left-top corner
				DrawPixel(context, color, end.Right, end.Bottom - radius, transparence);     // right-bottom corner
				DrawPixel(context, color, end.Right - radius, end.Bottom, transparence);       // right-bottom corner
			}
			ExpandRects(ref start, ref end);
		}
		/// <summary>
		/// Returns the eight corners of an octagon, going clockwise from the top edge, with each
		/// corner of the rectangle cut off by radius. For left 0, top 0, width 10, height 4 and
		/// radius 1, the top edge runs from (1,0) to (9,0) and the right edge from (10,1) to
		/// (10,3).
		/// </summary>
		static Point[] GetCornerPoints(double left, double top, double width, double height, double radius) {
			Point[] lineArray = new Point[8];
			lineArray[0] = new Point((left + radius), top);
			double r = (left + width);
			lineArray[1] = new Point((r - radius), top);
			lineArray[2] = new Point(r, (top + radius));
			double b = (top + height);
			lineArray[3] = new Point(r, (b - radius));
			lineArray[4] = new Point((r - radius), b);
			lineArray[5] = new Point((left + radius), b);
			lineArray[6] = new Point(left, (b - radius));
			lineArray[7] = new Point(left, (top + radius));
			return lineArray;
		}
		static void FillCornerRect(IDrawingSurface context, ColorProperty color, Rect rect, int radius) {
			FillCornerRect(context, color, rect.Left, rect.Top, rect.Width, rect.Height, radius);
		}
		static void FillCornerRect(IDrawingSurface context, ColorProperty color, double left, double top, double width, double height, double radius) {
			// A transparent fill color skips the polygon, so the focused paths, which pass
			// Colors.Transparent, draw only the frames.
			if (color.Value == Colors.Transparent) {
				return;
			}
			Point[] lineArray = GetCornerPoints(left, top, width, height, radius);
			if (lineArray == null || lineArray.Length == 0) {
				return;
			}
			context.DrawPolygon(color, color, lineArray);
		}
		/// <summary>
		/// The rectangle goes to the surface's DrawRectangle with this color and transparence and
		/// width 1. With makeFillingOfConers, two pixels are added inside each corner at offsets
		/// (1,2) and (2,1) from that corner.
		/// </summary>
		static void DrawCornerRect(IDrawingSurface context, ColorProperty color, float transparence, Rect rect, bool makeFillingOfConers) {
			DrawCornerRect(context, color, transparence, rect.Left, rect.Top, rect.Width, rect.Height, makeFillingOfConers);
		}
		static void DrawCornerRect(IDrawingSurface context, ColorProperty color, float transparence, double left, double top, double width, double height, bool makeFillingOfConers) {
			Rect rect = new Rect(left, top, width, height);
			context.DrawRectangle(null, null, color, transparence, 1, rect, 2);
			if (makeFillingOfConers) {
				DrawPixel(context, color, rect.Left + 1, rect.Top + 2, transparence);      // left-top corner
				DrawPixel(context, color, rect.Left + 2, rect.Top + 1, transparence);
				DrawPixel(context, color, rect.Right - 2, rect.Top + 1, transparence);     // right-top corner
				DrawPixel(context, color, rect.Right - 1, rect.Top + 2, transparence);       // right-top corner
				DrawPixel(context, color, rect.Right - 1, rect.Bottom - 2, transparence); // right-bottom corner
				DrawPixel(context, color, rect.Right - 2, rect.Bottom - 1, transparence);
				DrawPixel(context, color, rect.Left + 1, rect.Bottom - 2, transparence);   //left-bottom corner
				DrawPixel(context, color, rect.Left + 2, rect.Bottom - 1, transparence);   // left-bottom corner
			}
		}
		/// <summary>
		/// Growing bounds by one pixel on each side makes each later call frame the previous one
		/// from outside. The order of the frame calls therefore sets which opacity lands on which
		/// ring.
		/// </summary>
		static void DrawFrame(IDrawingSurface context, ColorProperty color, float transparence, bool makeFillingOfConers, ref Rect bounds) {
			DrawCornerRect(context, color, transparence, bounds, makeFillingOfConers);
			bounds.Inflate(1, 1);
		}
		[ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
		public static void DrawArrows(IDrawingSurface context, SelectorPosition selectorPosition, SelectorArrowType arrowType, ColorProperty colorProperty, bool isCorrectRect, Point startBoundsPoint,
			Point endBoundsPoint) {
			// Left draws only the forward arrow, Right only the back arrow, and Middle both; any
			// other position draws nothing.
			switch (selectorPosition) {
				case SelectorPosition.Left:
					DrawForwardArrow(context, colorProperty, isCorrectRect, arrowType, startBoundsPoint, endBoundsPoint);
					break;
				case SelectorPosition.Middle:
					DrawForwardArrow(context, colorProperty, isCorrectRect, arrowType, startBoundsPoint, endBoundsPoint);
					DrawBackArrow(context, colorProperty, isCorrectRect, arrowType, startBoundsPoint, endBoundsPoint);
					break;
				case SelectorPosition.Right:
					DrawBackArrow(context, colorProperty, isCorrectRect, arrowType, startBoundsPoint, endBoundsPoint);
					break;
			}
		}
		[ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
		public static void DrawSelectionBox(IDrawingSurface context, ColorProperty borderColor, ColorProperty fillColor, bool isCorrectRect, bool useGradient, Point start, Point end) {
			// The box style fills from start to end and then frames it at full opacity. With
			// useGradient, three outer rings follow at 0.5, 0.25 and 0.12, each one pixel further
			// out than the last.
			if (isCorrectRect) {
				int radius = 1;
				Rect bounds = new Rect(start.X, start.Y, end.X - start.X, end.Y - start.Y);
				FillCornerRect(context, fillColor, bounds, radius);
				DrawFrame(context, borderColor, 1f, false, ref bounds);
				if (useGradient) {
					DrawFrame(context, borderColor, 0.5f, true, ref bounds);
					DrawFrame(context, borderColor, 0.25f, true, ref bounds);
					DrawFrame(context, borderColor, 0.12f, true, ref bounds);
				}
			} else {
				int radius = 1;

				// The two brackets are 16 by 10 pixels each. The first has its top-left at start,
				// and the second has its bottom-right at end.
				Rect arrowBounds1 = new Rect(start.X, start.Y, _ArrowLineLength, _SelectorHeight);
				Rect arrowBounds2 = new Rect(end.X - _ArrowLineLength, end.Y - _SelectorHeight, _ArrowLineLength, _SelectorHeight);

				// The post-increment passes radius 1 to the full-opacity frame and radius 2 to
				// every gradient ring. Only the two faintest rings add the corner pixels.
				DrawFrame(context, borderColor, 1f, radius++, false, ref arrowBounds1, ref arrowBounds2);
				if (useGradient) {
					DrawFrame(context, borderColor, 0.5f, radius, false, ref arrowBounds1, ref arrowBounds2);
					DrawFrame(context, borderColor, 0.25f, radius, true, ref arrowBounds1, ref arrowBounds2);
					DrawFrame(context, borderColor, 0.12f, radius, true, ref arrowBounds1, ref arrowBounds2);
				}
			}
		}
		static Rect GetRectangle(TextView view, SourceRange range, out bool singleLine) {
			singleLine = true;
			if (range.IsEmpty) {
				return Rect.Zero;
			}
			Point ptStart = view.GetPoint(range.Start).ConvertBack<Point>();
			Point ptEnd = view.GetPoint(range.End).ConvertBack<Point>();
			if (ptStart.IsZero || ptEnd.IsZero || ptStart.X == Int32.MaxValue || ptStart.Y == Int32.MinValue || ptStart.X == Int32.MinValue || ptStart.Y == Int32.MaxValue) {
				return Rect.Zero;
			}
			singleLine = ptStart.Y == ptEnd.Y;
			ptEnd.Offset(0, view.LineHeight);
			Rect result = new Rect(ptStart, new Size(ptEnd.X - ptStart.X, ptEnd.Y - ptStart.Y));
			return result;
		}
		public static void PaintFocused(TextView view, SourceRange range, ColorProperty borderColor) {
			PaintFocused(view, range, borderColor, 0, 0);
		}
		public static void PaintFocused(TextView view, SourceRange range, ColorProperty borderColor, int inflateWidth, int inflateHeight) {
		}
		public static void PaintUnfocused(TextView view, SourceRange range, ColorProperty borderColor, ColorProperty fillColor) {
			PaintUnfocused(view, range, borderColor, fillColor, 0, 0);
		}
		public static void PaintUnfocused(TextView view, SourceRange range, ColorProperty borderColor, ColorProperty fillColor, int inflateWidth, int inflateHeight) {
		}
		/// <summary>
		/// Focused painting uses no fill and always adds the gradient rings. The end point is the
		/// rectangle's bottom-right corner.
		/// </summary>
		public static void PaintFocused(IDrawingSurface context, Rect rect, ColorProperty borderColor) {
			DrawSelectionBox(context, borderColor, Colors.Transparent, true, true, rect.Location, new Point(rect.X + rect.Width, rect.Y + rect.Height));
		}
		public static void PaintFocused(IDrawingSurface context, Rect rect, ColorProperty borderColor, bool isCorrectRect) {
			DrawSelectionBox(context, borderColor, Colors.Transparent, isCorrectRect, true, rect.Location, new Point(rect.X + rect.Width, rect.Y + rect.Height));
		}
		/// <summary>
		/// Unfocused painting fills with fillColor and draws a single frame with no gradient.
		/// </summary>
		public static void PaintUnfocused(IDrawingSurface context, Rect rect, ColorProperty borderColor, ColorProperty fillColor) {
			DrawSelectionBox(context, borderColor, fillColor, true, false, rect.Location, new Point(rect.X + rect.Width, rect.Y + rect.Height));
		}
		public static void PaintUnfocused(IDrawingSurface context, Rect rect, ColorProperty borderColor, ColorProperty fillColor, bool isCorrectRect) {
			DrawSelectionBox(context, borderColor, fillColor, isCorrectRect, false, rect.Location, new Point(rect.X + rect.Width, rect.Y + rect.Height));
		}
		/// <summary>
		/// Read-only access to the shared sizes for other code in the same assembly.
		/// </summary>
		internal static int ArrowHStep {
			get { return _ArrowHStep; }
		}
		internal static int ArrowLineLength {
			get { return _ArrowLineLength; }
		}
		internal static int ArrowLength {
			get { return _ArrowLength; }
		}
		internal static int ArrowHeight {
			get { return _ArrowHeight; }
		}
		internal static int ArrowLineWidth {
			get { return _ArrowLineWidth; }
		}
		internal static int ArrowInner {
			get { return _ArrowInner; }
		}
	}
}
