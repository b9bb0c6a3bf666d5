/*
 * Supplies the editor adornment for an expanded region, creating either RegionAdornmentNew or the
 * nested legacy RegionAdornment according to RegionDrawingOptions.UseNewDrawing. The legacy canvas
 * repaints on each render from the adornment's TextSpanFrameGeometry, drawing one bar across the
 * region's start line and one across its end line. Each bar is skipped while the caret or
 * selection touches that line's span. A bar paints the editor background, the region name with a
 * line after it, and either arrows with a double line or plain double lines before the name; the
 * end bar without arrows is only a single line.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Regions;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.CodeRush.VisualizePlugins.Regions.Adornments {
    sealed class RegionAdornmentModel : IDocumentAdornmentModel {
        /// <summary>
        /// Passed only to RegionAdornmentNew, since the legacy canvas ignores it; it stays
        /// OldPainting when the two-argument constructor is used.
        /// </summary>
        RegionAdornmentModelRoles roleCore = RegionAdornmentModelRoles.OldPainting;

        public string Feature { get { return "Region Painting"; } }

        public RegionAdornmentModel(RegionInfo info, RegionDrawingOptions options, RegionAdornmentModelRoles role) : this(info, options) {
            this.roleCore = role;
        }
        public RegionAdornmentModel(RegionInfo info, RegionDrawingOptions options) {
            Info = info;
            Options = options;
        }
        public System.Windows.FrameworkElement CreateVisualElement(ITextView wpfView, TextViewAdornment viewAdornment) {
            if (Options.UseNewDrawing) {
                TextSpanFrameGeometry frame = viewAdornment.CalculateGeometry() as TextSpanFrameGeometry;
                return new RegionAdornmentNew(Info, Options, frame, wpfView, roleCore);
            }
            else
                return new RegionAdornment(wpfView, viewAdornment, Info, Options);
        }
        RegionInfo Info { get; }
        RegionDrawingOptions Options { get; }

        sealed class RegionAdornment : Canvas {

            ITextView textView;
            TextViewAdornment textViewAdornment;
            RegionInfo info;
            RegionDrawingOptions drawingOptions;
            public RegionAdornment(ITextView textView, TextViewAdornment textViewAdornment, RegionInfo info, RegionDrawingOptions drawingOptions) {
                this.textView = textView;
                this.textViewAdornment = textViewAdornment;
                this.info = info;
                this.drawingOptions = drawingOptions;
            }
            System.Windows.Media.GuidelineSet CreateGuidlineSet(params System.Windows.Point[] points) {
                GuidelineSet guidelines = new System.Windows.Media.GuidelineSet();
                double halfPenWidth = 0.5;
                foreach (System.Windows.Point point in points) {
                    guidelines.GuidelinesX.Add(point.X + halfPenWidth);
                    guidelines.GuidelinesY.Add(point.Y + halfPenWidth);
                }
                return guidelines;
            }
            protected override void OnRender(System.Windows.Media.DrawingContext dc) {
                base.OnRender(dc);

                TextSpanFrameGeometry frame = textViewAdornment.CalculateGeometry() as TextSpanFrameGeometry;
                if (frame == null) return;
                var startRect = frame.StartRect;
                var endRect = frame.EndRect;
                // A frame whose start and end rects are equal is skipped.
                if (startRect == endRect) return;
                // Every x below is measured from the leftmost of the two rect X values, so the
                // start bar begins at 0 when the start rect is leftmost.
                double leftOffset = Math.Min(startRect.X, endRect.X);
                // Right highlight ends at the end of the visible part (screen) and the
                // offset from the left side of the line equals to the distance of the
                //             start highlight to the left side of the line.
                double rightOffset = textView.Width;
                double leftOffsetFromLineStart = startRect.X - leftOffset;
                if (CanDrawAtRegionStart())
                    DrawNamedLine(dc, new Rect(leftOffsetFromLineStart, 0, rightOffset, startRect.Height), leftOffset, true);
                // The end bar's y is its distance below the start rect, because the start bar is
                // drawn at y 0.
                if (CanDrawAtRegionEnd())
                    DrawNamedLine(dc, new Rect(endRect.X - leftOffset, endRect.Y - startRect.Y, rightOffset, endRect.Height), leftOffset, false);
            }

            /// <summary>
            /// xOffset converts view x positions from GetCharacterBounds into canvas coordinates.
            /// The end bar draws its arrows reversed; without arrows it is only a line through its
            /// middle, with no name.
            /// </summary>
            void DrawNamedLine(DrawingContext dc, Rect containingRect, double xOffset, bool isRegionStart) {
                DrawBackground(dc, containingRect.TopLeft);
                bool reverse = false;
                if (!isRegionStart) {
                    if (!drawingOptions.ShowArrows) {
                        double yValue = (containingRect.Top + containingRect.Bottom) / 2;
                        DrawLine(dc, new Point(containingRect.Left, yValue), new Point(containingRect.Right, yValue));
                        return;
                    }
                    reverse = true;
                }
                FormattedText formattedText = new FormattedText(this.info.Name, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, drawingOptions.Typeface, drawingOptions.FontSize, new SolidColorBrush(drawingOptions.ExpandedRegionsTextColor));

                // If the first name character has no bounds, the bar ends after its background.
                Rect? rectNullable = textView.GetCharacterBounds(this.info.NameSpan.Start);
                if (!rectNullable.HasValue)
                    return;
                Rect rect = rectNullable.Value;
                double offset = rect.X - xOffset;
                Point origin = new Point(offset, containingRect.Y);

                dc.DrawText(formattedText, origin);
                Rect? start = textView.GetCharacterBounds(this.info.NameSpan.End);

                if (start.HasValue) {
                    // The trailing line starts half a character past the end of the name, using
                    // the first name character's width, and runs at mid-height to the bar's right
                    // edge.
                    double startX = start.Value.X + rect.Width * 0.5 - xOffset;
                    double yValue = (containingRect.Top + containingRect.Bottom) / 2;
                    DrawLine(dc, new Point(startX, yValue), new Point(containingRect.Right, yValue));
                }
                if (drawingOptions.ShowArrows) {
                    // The arrow box is one character wide and 60% of the bar's height, set 20%
                    // down and one character left of the name; for example, a 20-unit bar gives a
                    // 12-unit box starting 4 units down.
                    var arrowOrigin = origin.MoveLeft(rect.Width).MoveDown(containingRect.Height * 0.2);
                    GetArrowsPolygons(new Rect(arrowOrigin, new Size(rect.Width, containingRect.Height * 0.6)), reverse, out List<Point> firstPolygon, out List<Point> secondPolygon);
                    // The double line runs from the bar's left edge to the second arrow's edge
                    // between its first two vertices.
                    DrawDoubleLine(dc, containingRect, secondPolygon[0], secondPolygon[1]);
                    DrawDirectArrows(dc, firstPolygon, secondPolygon);
                }
                else {
                    // Without arrows, two lines at a quarter and at three quarters of the
                    // character height run from the bar's left edge to half a character before the
                    // name.
                    DrawLine(dc, new Point(containingRect.Left, containingRect.Top + rect.Height / 4), new Point(offset - rect.Width / 2, containingRect.Top + rect.Height / 4));
                    DrawLine(dc, new Point(containingRect.Left, containingRect.Top + rect.Height * 3 / 4), new Point(offset - rect.Width / 2, containingRect.Top + rect.Height * 3 / 4));
                }
            }
            /// <summary>
            /// The guideline set is pushed just for this line and popped afterwards, so the 1-unit
            /// line snaps to the pixel grid.
            /// </summary>
            void DrawLine(DrawingContext dc, Point point1, Point point2) {
                GuidelineSet guidelines = CreateGuidlineSet(point1, point2);
                dc.PushGuidelineSet(guidelines);
                dc.DrawLine(LinePen, point1, point2);
                dc.Pop();
            }
            /// <summary>
            /// Gives four vertices of one arrowhead: the top-left point, the tip at the given width
            /// and half height, the bottom-left point, and a notch at two thirds of the width. A
            /// negative width mirrors the tip to the left.
            /// </summary>
            List<Point> GetArrowPoints(System.Windows.Point topLeftPoint, double heigth, double width) {
                return new List<Point>() {
                    topLeftPoint,                   topLeftPoint.Move(width, heigth / 2),
                    topLeftPoint.MoveDown(heigth),  topLeftPoint.Move(width * 2 / 3, heigth / 2)
                };
            }
            /// <summary>
            /// Both arrowheads go into one StreamGeometry as closed, filled figures that are filled
            /// and outlined in ArrowColor.
            /// </summary>
            void DrawDirectArrows(DrawingContext context, List<System.Windows.Point> firstPolygon, List<System.Windows.Point> secondPolygon) {
                var brush = new System.Windows.Media.Pen(new SolidColorBrush(drawingOptions.ArrowColor), 1);
                StreamGeometry pathGeometry = new StreamGeometry();
                using (StreamGeometryContext pathGeometryContext = pathGeometry.Open()) {
                    pathGeometryContext.BeginFigure(firstPolygon[0], isFilled: true, isClosed: true);
                    for (int i = 1; i < firstPolygon.Count; i++) {
                        pathGeometryContext.LineTo(firstPolygon[i], true, false);
                    }

                    pathGeometryContext.BeginFigure(secondPolygon[0], isFilled: true, isClosed: true);
                    for (int i = 1; i < secondPolygon.Count; i++) {
                        pathGeometryContext.LineTo(secondPolygon[i], true, false);
                    }
                }

                context.DrawGeometry(brush.Brush, brush, pathGeometry);
            }
            /// <summary>
            /// x_start is where the upper line meets the arrow edge from topArrowPoint to
            /// centerArrowPoint, found by linear interpolation, and the lower line reuses it. For
            /// example, bar top 0 and height 20 put the lines at y 5 and 15. With top (80, 4) and
            /// center (88, 10), height is 6, width 8 and height2 1, so x_start = 80 + 8 / 6 ≈ 81.3.
            /// A default (0, 0) point or a zero height leaves x_start at 0.
            /// </summary>
            void DrawDoubleLine(System.Windows.Media.DrawingContext context, Rect startRect, Point topArrowPoint, Point centerArrowPoint) {
                if (context == null) return;
                double boundHeight = startRect.Height;
                double yValue = startRect.Top + boundHeight / 2;
                double leftPosition = startRect.Left;
                double firstYValue = yValue - boundHeight / 4;
                Point empty = new Point();
                double x_start = 0;
                if (topArrowPoint != empty && centerArrowPoint != empty) {
                    double height = Math.Abs(topArrowPoint.Y - centerArrowPoint.Y);
                    double width = Math.Abs(topArrowPoint.X - centerArrowPoint.X);
                    double height2 = Math.Abs((topArrowPoint.X < centerArrowPoint.X ? topArrowPoint.Y : centerArrowPoint.Y) - firstYValue);
                    if (height != 0) {
                        x_start = (Math.Min(topArrowPoint.X, centerArrowPoint.X) + width * height2 / height);
                    }
                }
                DrawLine(context, new System.Windows.Point(leftPosition, firstYValue), new System.Windows.Point(x_start, firstYValue));
                yValue = yValue + boundHeight / 4;
                DrawLine(context, new System.Windows.Point(leftPosition, yValue), new System.Windows.Point(x_start, yValue));
            }
            /// <summary>
            /// When reversed, the first arrow's top-left is the box's top-left; otherwise it is one
            /// box width to the left. The second arrow sits one and a half widths further left.
            /// Reversing negates the width so that both tips face the other way.
            /// </summary>
            void GetArrowsPolygons(Rect rect, bool reverse, out List<Point> firstPolygon, out List<Point> secondPolygon) {
                double arrowWidth = rect.Width;
                double arrowHeigth = rect.Height;
                Point topFirstArrowPoint = reverse ? rect.TopLeft : rect.TopLeft.MoveLeft(arrowWidth);
                Point topSecondArrowPoint = topFirstArrowPoint.MoveLeft(arrowWidth * 3 / 2);
                if (reverse)
                    arrowWidth = -arrowWidth;
                firstPolygon = GetArrowPoints(topFirstArrowPoint, arrowHeigth, arrowWidth);
                secondPolygon = GetArrowPoints(topSecondArrowPoint, arrowHeigth, arrowWidth);
            }

            /// <summary>
            /// Covers the bar with the editor background, inset by a twentieth of the line height
            /// and 0.9 line heights tall; for example, line height 20 gives a rectangle starting at
            /// y + 1 that is 18 units tall and as wide as the view.
            /// </summary>
            void DrawBackground(System.Windows.Media.DrawingContext dc, System.Windows.Point startPoint) {
                var brush = new System.Windows.Media.SolidColorBrush(this.drawingOptions.EditorBackground);
                double offset = textView.LineHeight / 20;
                var rect = new System.Windows.Rect(new Point(startPoint.X, startPoint.Y + offset), new System.Windows.Size(this.textView.Width, textView.LineHeight * 0.9));
                dc.DrawRectangle(brush, new System.Windows.Media.Pen(brush, 1), rect);
            }

            bool CanDrawAtRegionStart() {
                return CanDrawAtRegion(info.StartSpan);
            }
            bool CanDrawAtRegionEnd() {
                return CanDrawAtRegion(info.EndSpan);
            }
            /// <summary>
            /// Start and end spans are checked separately, so one bar can still show while the
            /// caret is on the other line. The selection ends are ordered first because FromBounds
            /// needs a start that is not after the end.
            /// </summary>
            bool CanDrawAtRegion(Microsoft.CodeAnalysis.Text.TextSpan regionSpan) {
                int caretPosition = textView.Caret.CaretPosition;
                if (regionSpan.IntersectsWith(caretPosition))
                    return false;
                var textSelection = textView.Selection;
                if (textSelection == null || textSelection.IsEmpty)
                    return true;
                int startPosition = Math.Min(textSelection.StartPosition, textSelection.EndPosition);
                int endPosition = Math.Max(textSelection.StartPosition, textSelection.EndPosition);
                if (Microsoft.CodeAnalysis.Text.TextSpan.FromBounds(startPosition, endPosition).IntersectsWith(regionSpan))
                    return false;
                return true;
            }
            /// <summary>
            /// Creates a new 1-unit pen from ExpandedRegionsLineColor on every access.
            /// </summary>
            Pen LinePen { get { return new Pen(new SolidColorBrush(drawingOptions.ExpandedRegionsLineColor), 1); } }
        }
    }

}
