/*
 * Supplies an editor adornment that draws a structural highlighting connection as a WPF canvas.
 * The model keeps a ConnectionInfo and builds a StructuralHighlightingCanvas for each text view.
 * On each render, the canvas reads the adornment's text-span binding and frame geometry. It
 * converts the start and end rectangles into points relative to the start rectangle, then asks the
 * ConnectionGeometry chosen from the info for the polyline. That polyline is stroked with a pen of
 * the configured color and thickness.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Adornments {
	sealed class StructuralHighlightingAdornmentModel : IDocumentAdornmentModel {
		ConnectionInfo _Info;
		public StructuralHighlightingAdornmentModel(ConnectionInfo info) {
			_Info = info;
		}
		public string Feature => "Structural Highlighting";
		public FrameworkElement CreateVisualElement(ITextView textView, TextViewAdornment adornment) {
			return new StructuralHighlightingCanvas(_Info, textView, adornment);
		}
		/// <summary>
		/// The canvas takes no hit tests and has a transparent background, so it only paints and
		/// never intercepts editor input.
		/// </summary>
		sealed class StructuralHighlightingCanvas : Canvas {
			TextViewAdornment _Adornment;
			Brush _Brush;
			ConnectionGeometry connectionGeometry;
			ITextView _TextView;
			double _Thickness;
			bool _IsMultiLine;
			bool _SuppressSingleLineHorisiontalConnection;
			public StructuralHighlightingCanvas(ConnectionInfo info, ITextView textView, TextViewAdornment adornment) {
				_Adornment = adornment;
				_Brush = new SolidColorBrush(info.Color);
				connectionGeometry = ConnectionGeometry.Create(info.Style, info.DrawingMode, info.HasStartPrevText, info.HasEndPrevText);
				_TextView = textView;
				_Thickness = info.Thickness;
				Background = Brushes.Transparent;
				SnapsToDevicePixels = true;
				IsHitTestVisible = false;
				_IsMultiLine = info.IsMultiLine;
				_SuppressSingleLineHorisiontalConnection = info.SuppressSingleLineHorizontalConnection;
			}
			/// <summary>
			/// Returns null whenever there is nothing to draw: no span binding, an empty or
			/// inverted span, no frame geometry, identical rectangles, or a multi-line connection
			/// whose rectangles share a row.
			/// </summary>
			IReadOnlyList<Point> CalculatePoints() {
				var textSpanBinding = _Adornment?.Binding as IAdornmentTextSpanBinding;
				if (textSpanBinding == null)
					return null;
				var span = textSpanBinding.TextSpan;
				if (span.Start >= span.End)
					return null;
				int line = textSpanBinding.TextLineSpan.Start.Line;
				// Extra space above the line is added to the start. It is added to the end only
				// when the end is on the same row, where endPoint.Y is still 0.
				var topSpace = _TextView.GetLineTransformationTopSpace(line);
				var textSpanFrameGeometry = _Adornment.CalculateGeometry() as TextSpanFrameGeometry;
				if (textSpanFrameGeometry == null)
					return null;
				Rect startRect = textSpanFrameGeometry.StartRect;
				Rect endRect = textSpanFrameGeometry.EndRect;
				if (startRect == endRect)
					return null;
				if (_IsMultiLine && startRect.Y == endRect.Y)
					return null;
				Point startPoint = new Point();
				var endPoint = new Point(endRect.X - startRect.X, endRect.Y - startRect.Y);
				if (topSpace.HasValue) {
					startPoint = startPoint.MoveDown(topSpace.Value);
					if (endPoint.Y == 0)
						endPoint = endPoint.MoveDown(topSpace.Value);
				}
				// When the start is right of the end, both points shift right so that the end
				// lands at X 0. Example: startRect.X 40 and endRect.X 10 give an end X of -30,
				// which moves to 0, and a start X of 30.
				double dx = startRect.X - endRect.X;
				if (dx > 0) {
					startPoint = startPoint.MoveRight(dx);
					endPoint = endPoint.MoveRight(dx);
				}
				// The width of the start rectangle serves as the space width that the geometries
				// use for their horizontal offsets.
				double spaceWidth = startRect.Width;
				double lineHeight = _TextView.LineHeight;
				var result = connectionGeometry.CalculatePoints(startPoint, endPoint, lineHeight, spaceWidth);
				// A polyline whose first and last points share Y is a purely horizontal
				// connection, which this flag suppresses.
				if (result != null && result.Count > 0 && _SuppressSingleLineHorisiontalConnection) {
					if (result[0].Y == result[result.Count - 1].Y)
						return null;
				}
				return result;
			}
			protected override void OnRender(DrawingContext dc) {
				// Any exception while computing or drawing is logged and swallowed, so a failed
				// highlight does not break editor rendering.
				try {
					base.OnRender(dc);
					IReadOnlyList<Point> points = CalculatePoints();
					if (points == null)
						return;
					int count = points.Count;
					// A polyline needs at least two points. Empty results from the geometries end
					// here.
					if (count < 2)
						return;
					var guidelineSet = CreateGuidlineSet(points);
					dc.PushGuidelineSet(guidelineSet);
					var lineGeometry = new StreamGeometry();
					using (var geometryContext = lineGeometry.Open()) {
						// The figure is open and unfilled, so only the pen stroke is visible even
						// though the brush is also passed to DrawGeometry.
						geometryContext.BeginFigure(points[0], false, false);
						for (int i = 1; i < count; i++) {
							geometryContext.LineTo(points[i], true, false);
						}
					}
					var linePen = CreatePen(_Brush);
					dc.DrawGeometry(_Brush, linePen, lineGeometry);
					dc.Pop();
				} catch(Exception exc) {
					Platform.Diagnostics.Log.SendException(exc);
				}
			}
			Pen CreatePen(Brush brush) {
				return new Pen(brush, _Thickness) {
					StartLineCap = PenLineCap.Round,
					EndLineCap = PenLineCap.Round,
					LineJoin = PenLineJoin.Round
				};
			}
			/// <summary>
			/// Places a guideline half a pen width past each point on both axes, so WPF snaps the
			/// lines onto device pixels instead of blurring them across two.
			/// </summary>
			GuidelineSet CreateGuidlineSet(IEnumerable<Point> points) {
				var guidelineSet = new GuidelineSet();
				double halfThickness = _Thickness / 2.0;
				foreach (Point point in points) {
					guidelineSet.GuidelinesX.Add(point.X + halfThickness);
					guidelineSet.GuidelinesY.Add(point.Y + halfThickness);
				}
				return guidelineSet;
			}
		}
	}
}
