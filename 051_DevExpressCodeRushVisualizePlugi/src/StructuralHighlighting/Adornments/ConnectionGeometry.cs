/*
 * Turns the start and end points of a highlighted structure into the polyline that connects them.
 * Create picks one of three subclasses from a ConnectionStyle, passing on the drawing mode and the
 * two prev-text flags. Each subclass's CalculatePoints then branches on whether the two points
 * share a line, share an X, and on the DrawingMode, and returns the corner points in drawing
 * order. An empty array means nothing is drawn.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Adornments {
	/// <summary>
	/// Base for the connection shapes; it holds only the settings that the point calculations
	/// branch on.
	/// </summary>
	abstract class ConnectionGeometry {
		/// <summary>
		/// Offset used for the short ticks at the ends of a connection.
		/// </summary>
		internal const int TagLength = 1;
		public DrawingMode DrawingMode { get; }
		public bool HasStartPrevText { get; }
		public bool HasEndPrevText { get; }
		internal ConnectionGeometry(DrawingMode drawingMode, bool hasStartPrevText, bool hasEndPrevText) {
			DrawingMode = drawingMode;
			HasStartPrevText = hasStartPrevText;
			HasEndPrevText = hasEndPrevText;
		}
		/// <summary>
		/// Returns null for any style value other than the three handled here.
		/// </summary>
		internal static ConnectionGeometry Create(ConnectionStyle style, DrawingMode drawingMode, bool hasStartPrevText, bool hasEndPrevText) {
			switch (style) {
				case ConnectionStyle.Inside:
					return new InsideConnectionGeometry(drawingMode, hasStartPrevText, hasEndPrevText);
				case ConnectionStyle.Outside:
					return new OutsideConnectionGeometry(drawingMode, hasStartPrevText, hasEndPrevText);
				case ConnectionStyle.Middle:
					return new MiddleConnectionGeometry(drawingMode, hasStartPrevText, hasEndPrevText);
				default:
					return null;
			}
		}
		internal abstract IReadOnlyList<Point> CalculatePoints(Point startPoint, Point endPoint, double lineHeight, double spaceWidth);
	}
	/// <summary>
	/// Draws the connection from a point shifted right by half a space width and placed one line
	/// below the start, down to the end point.
	/// </summary>
	sealed class InsideConnectionGeometry : ConnectionGeometry {
		internal InsideConnectionGeometry(DrawingMode drawingMode, bool hasStartPrevText, bool hasEndPrevText) : base(drawingMode, hasStartPrevText, hasEndPrevText) {
		}
		internal override IReadOnlyList<Point> CalculatePoints(Point startPoint, Point endPoint, double lineHeight, double spaceWidth) {
			Point point1 = startPoint;
			Point point5 = endPoint;
			// Both points on one line: SingleVertical draws nothing; other modes draw a bracket
			// that ticks down at each end and runs across between them.
			if (point1.Y == point5.Y) {
				if (DrawingMode == DrawingMode.SingleVertical)
					return new Point[0];
				point1 = point1.MoveRight(spaceWidth);
				return new Point[] {
					point1.MoveDown(TagLength),
					point1,
					point5,
					point5.MoveDown(TagLength)
				};
			}
			// Example: start (0,0), end (40,60), lineHeight 15, spaceWidth 8 give dx 4 and point1
			// (4,15). With the Rectangular branch below this yields (4,15), (4,60), (44,60) and
			// then a tick below (44,60).
			double dx = spaceWidth / 2.0;
			point1 = point1.MoveDown(lineHeight);
			// Same X, or Diagonal mode, gives one straight segment ending just below the end
			// point.
			if (point1.X == point5.X || DrawingMode == DrawingMode.Diagonal)
				return new Point[] {
					point1.MoveRight(dx),
					point5.Move(dx, TagLength)
				};
			// Only one vertical line is drawn, at the leftmost X plus dx. The end is lowered by a
			// tick only when it lies left of the start. Point is a struct, so setting X changes
			// only these locals.
			if (DrawingMode == DrawingMode.SingleVertical) {
				double xLine = Math.Min(point1.X, point5.X) + dx;
				if (point5.X < point1.X)
					point5 = point5.MoveDown(TagLength);
				point1.X = xLine;
				point5.X = xLine;
				return new Point[] {
					point1,
					point5
				};
			} else {
				point1 = point1.MoveRight(dx);
				point5 = point5.MoveRight(dx);
				// If the start is right of the end, the line runs horizontally first along the
				// start's Y, then down to the end. Otherwise it runs down first, then across, then
				// ends with a tick.
				if (point1.X > point5.X)
					return new Point[] {
						point1,
						new Point(point5.X, point1.Y),
						point5.MoveDown(TagLength)
					};
				return new Point[] {
					point1,
					new Point(point1.X, point5.Y),
					point5,
					point5.MoveDown(TagLength)
				};
			}
		}
	}
	/// <summary>
	/// Runs the connection through the vertical middle of the lines, with each point moved down by
	/// half a line height.
	/// </summary>
	sealed class MiddleConnectionGeometry : ConnectionGeometry {
		internal MiddleConnectionGeometry(DrawingMode drawingMode, bool hasStartPrevText, bool hasEndPrevText) : base(drawingMode, hasStartPrevText, hasEndPrevText) {
		}
		internal override IReadOnlyList<Point> CalculatePoints(Point startPoint, Point endPoint, double lineHeight, double spaceWidth) {
			double halfLineHeight = lineHeight / 2.0;
			Point start = startPoint.MoveDown(halfLineHeight);
			Point end = endPoint.MoveDown(halfLineHeight);
			if (start.Y == end.Y) {
				if (DrawingMode == DrawingMode.SingleVertical)
					return new Point[0];
				// With text before the end, the route drops another half line, runs across at that
				// lower height and rises back to the end.
				if (HasEndPrevText) {
					return new Point[] { start, start.MoveDown(halfLineHeight), end.MoveDown(halfLineHeight), end };
				} else
					return new Point[] { start, end };
			} else if (start.X == end.X || DrawingMode == DrawingMode.Diagonal) {
				return new Point[] { start, end };
			} else {
				// SingleVertical collapses both X values to the leftmost one, giving a single
				// vertical segment.
				if (DrawingMode == DrawingMode.SingleVertical) {
					double xLine = Math.Min(start.X, end.X);
					start.X = xLine;
					end.X = xLine;
					return new Point[] { start, end };
				}
				Point middle;
				// The corner is on the start's row when the start is to the right, otherwise on
				// the end's row. The matching prev-text flag moves the horizontal leg down half a
				// line.
				if (start.X > end.X) {
					middle = new Point(end.X, start.Y);
					if (HasStartPrevText)
						return new Point[] { start, start.MoveDown(halfLineHeight), middle.MoveDown(halfLineHeight), end };
				} else {
					middle = new Point(start.X, end.Y);
					if (HasEndPrevText)
						return new Point[] { start, middle.MoveDown(halfLineHeight), end.MoveDown(halfLineHeight), end };
				}
				return new Point[] { start, middle, end };
			}
		}
	}
	/// <summary>
	/// Hooks the connection around the left side of the text. It uses fixed offsets of 3 to the
	/// right and 2 to the left, and a drop of nine tenths of a line height to reach the bottom of
	/// the line.
	/// </summary>
	sealed class OutsideConnectionGeometry : ConnectionGeometry {
		internal OutsideConnectionGeometry(DrawingMode drawingMode, bool hasStartPrevText, bool hasEndPrevText) : base(drawingMode, hasStartPrevText, hasEndPrevText) {
		}
		internal override IReadOnlyList<Point> CalculatePoints(Point startPoint, Point endPoint, double lineHeight, double spaceWidth) {
			Point s1, e1, s2, e2, s3;
			// On one line, the six points go left and up from the start, across the top, then down
			// and right at the end.
			if (startPoint.Y == endPoint.Y) {
				if (DrawingMode == DrawingMode.SingleVertical)
					return new Point[0];
				Point start = startPoint.MoveDown(lineHeight * 9.0 / 10.0);
				Point start2 = start.MoveRight(3.0);
				Point end = endPoint.MoveDown(lineHeight * 9.0 / 10.0);
				Point end2 = end.MoveRight(3.0);
				return new Point[] {
					start2,
					start.MoveLeft(2.0),
					startPoint.Move(-2.0, TagLength),
					endPoint.Move(-2.0, TagLength),
					end.MoveLeft(2.0),
					end2
				};
			} else if (startPoint.X == endPoint.X) {
				Point start = startPoint.Move(3.0, TagLength);
				Point end = endPoint.MoveDown(lineHeight * 9.0 / 10.0);
				Point end2 = end.MoveRight(3.0);
				return new Point[] {
					start,
					startPoint.Move(-2.0, TagLength),
					end.MoveLeft(2.0),
					end2
				};
			} else if (DrawingMode == DrawingMode.SingleVertical) {
				// SingleVertical uses the leftmost X for both ends, so only one vertical leg is
				// drawn.
				double xLine = Math.Min(startPoint.X, endPoint.X);
				Point start = new Point(xLine, startPoint.Y);
				Point end = new Point(xLine, endPoint.Y);
				Point start2 = start.MoveRight(3.0);
				Point end2 = end.MoveDown(lineHeight * 9.0 / 10.0);
				Point end3 = end2.MoveRight(3.0);
				return new Point[] {
					start2.MoveDown(TagLength),
					start.Move(-2.0, TagLength),
					end2.MoveLeft(2.0),
					end3
				};
			} else if (DrawingMode == DrawingMode.Diagonal) {
				Point start = startPoint;
				Point end = endPoint;
				Point start2 = start.MoveRight(3.0);
				Point end2 = end.MoveDown(lineHeight * 9.0 / 10.0);
				Point end3 = end2.MoveRight(3.0);
				start = start.Move(-2.0, TagLength);
				return new Point[] {
					start2.MoveDown(TagLength),
					start,
					start.MoveDown(lineHeight - 1.0),
					end.MoveLeft(2.0),
					end2.MoveLeft(2.0),
					end3
				};
			} else {
				s1 = startPoint;
				e1 = endPoint;
				s2 = s1.Move(3.0, TagLength);
				e2 = e1.MoveDown(lineHeight * 9.0 / 10.0);
				Point e3 = e2.MoveRight(3.0);
				s1 = s1.Move(-2.0, TagLength);
				s3 = s1.MoveDown(lineHeight - 1.0);
				e2 = e2.MoveLeft(2.0);
				// When the start is right of the end, the horizontal leg runs just under the
				// start's line, at s3.Y. Otherwise the route goes down the start's left side to
				// the end's row first.
				if (startPoint.X > endPoint.X) {
					return new Point[] {
						s2,
						s1,
						s3,
						new Point(e2.X, s3.Y),
						e2,
						e3
					};
				} else
					return new Point[] {
						s2,
						s1,
						new Point(s1.X, e1.Y),
						e1.MoveLeft(2.0),
						e2,
						e3
					};
			}
		}
	}
}
