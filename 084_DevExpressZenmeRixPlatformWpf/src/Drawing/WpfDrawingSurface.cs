/*
 * Lets platform-neutral drawing calls render on WPF through two routes. Fixed shapes, text runs
 * drawn as geometry, and images go straight into a DrawingContext opened on a DrawingVisual. Items
 * whose position or size must follow platform properties are built as WPF elements (Line,
 * Rectangle, TextBlock, CornerShape, wrapped ArrowShape) and handed to the WpfDrawingVisualImpl
 * via AddChild. Brushes, pens, geometries and elements are linked to ColorProperty, DoubleProperty
 * and point properties through WpfPropertyValueProvider registrations. The context is opened in
 * the constructor and closed in Dispose, so every context-based draw must happen between the two.
 */
namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using DevExpress.ZenmeRix.Platform.Drawing;

    using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;
    using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
    using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
    using FontStyle = DevExpress.ZenmeRix.Platform.Drawing.FontStyle;
    using Image = DevExpress.ZenmeRix.Platform.Drawing.Image;
    using Color = System.Windows.Media.Color;
    using Colors = System.Windows.Media.Colors;

    class WpfDrawingSurface : IDrawingSurface, IDisposable {
        /// <summary>
        /// Receives the retained WPF elements; these are not drawn into _Context.
        /// </summary>
        private WpfDrawingVisualImpl _VisualImpl;
        /// <summary>
        /// The visual whose drawing content _Context writes; Clip also sets its clip region.
        /// </summary>
        private DrawingVisual _VisualObject;
        /// <summary>
        /// Open from construction until Dispose; null afterwards, which is how Dispose recognizes a
        /// second call.
        /// </summary>
        private DrawingContext _Context;

        public WpfDrawingSurface(WpfDrawingVisualImpl visualImpl, DrawingVisual visual) {
            _VisualImpl = visualImpl;
            _VisualObject = visual;
            // RenderOpen starts new content for the visual. WPF commits what was drawn only when
            // the context is closed in Dispose.
            _Context = _VisualObject.RenderOpen();
        }

        /// <summary>
        /// Central binding helper; a null property is skipped, so the WPF object keeps the value it
        /// was created with (black brush color, pen thickness 1 and so on). Non-null properties are
        /// registered with WpfPropertyValueProvider&lt;TWpfType&gt; against the given dependency
        /// property, which is why every pen, brush and shape below is created first and bound
        /// afterwards.
        /// </summary>
        private void BindProperty<TWpfType>(Property property, DependencyObject wpfObject, DependencyProperty wpfProperty) {
            if (property == null)
                return;
            WpfPropertyValueProvider<TWpfType>.Register(property, wpfObject, wpfProperty);
        }
        private System.Windows.Media.Pen CreateWpfPen(ColorProperty color) {
            return CreateWpfPen(color, null, null);
        }
        private System.Windows.Media.Pen CreateWpfPen(ColorProperty color, DoubleProperty thickness) {
            return CreateWpfPen(color, null, thickness);
        }
        /// <summary>
        /// The pen starts at thickness 1; a non-null thickness property is bound onto
        /// Pen.ThicknessProperty and replaces that value.
        /// </summary>
        private System.Windows.Media.Pen CreateWpfPen(ColorProperty color, DoubleProperty opacity, DoubleProperty thickness) {
            System.Windows.Media.Brush brush = CreateWpfSolidBrush(color, opacity);
            System.Windows.Media.Pen pen = new System.Windows.Media.Pen(brush, 1);
            if (thickness != null)
                BindProperty<double>(thickness, pen, System.Windows.Media.Pen.ThicknessProperty);
            return pen;
        }
        private System.Windows.Media.SolidColorBrush CreateWpfSolidBrush(ColorProperty color) {
            return CreateWpfSolidBrush(color, null);
        }
        /// <summary>
        /// The brush starts black. The color is bound right away, and a null color leaves it black.
        /// Opacity is bound only when supplied, so a null opacity keeps the brush fully opaque.
        /// </summary>
        private System.Windows.Media.SolidColorBrush CreateWpfSolidBrush(ColorProperty color, DoubleProperty opacity) {
            SolidColorBrush brush = new SolidColorBrush(Colors.Black);
            BindProperty<Color>(color, brush, SolidColorBrush.ColorProperty);
            if (opacity != null)
                BindProperty<double>(opacity, brush, System.Windows.Media.Brush.OpacityProperty);
            return brush;
        }
        /// <summary>
        /// The WPF constructor with two colors and angle 0 produces a horizontal gradient with
        /// exactly two stops, so count is 2. Stop 0 is the left (start) end and stop count-1 the
        /// right (end) end. Each stop's color is bound separately, and a null color leaves that end
        /// black.
        /// </summary>
        private System.Windows.Media.LinearGradientBrush CreateWpfGradientBrush(ColorProperty startColor, ColorProperty endColor) {
            LinearGradientBrush brush = new LinearGradientBrush(Colors.Black, Colors.Black, 0);
            int count = brush.GradientStops.Count;
            if (count < 2)
                return null;
            if (startColor != null) {
                GradientStop startStopColor = brush.GradientStops[0];
                BindProperty<Color>(startColor, startStopColor, GradientStop.ColorProperty);
            }
            if (endColor != null) {
                GradientStop endStopColor = brush.GradientStops[count - 1];
                BindProperty<Color>(endColor, endStopColor, GradientStop.ColorProperty);
            }
            return brush;
        }
        /// <summary>
        /// Pixel-snapping guidelines sit half a pen width past each endpoint. With thickness 1 and
        /// points (10,20)-(30,20), the X guidelines are 10.5 and 30.5 and the Y guidelines are
        /// 20.5. A 1-unit line therefore lands on one device pixel row instead of being blurred
        /// across two.
        /// </summary>
        private void DrawLine(DrawingContext context, System.Windows.Media.Pen pen, System.Windows.Point p1, System.Windows.Point p2) {
            double offsetX = pen.Thickness / 2;
            GuidelineSet guidelines = new GuidelineSet();
            guidelines.GuidelinesX.Add(p1.X + offsetX);
            guidelines.GuidelinesX.Add(p2.X + offsetX);
            guidelines.GuidelinesY.Add(p1.Y + offsetX);
            guidelines.GuidelinesY.Add(p2.Y + offsetX);

            // Push and Pop must stay paired, otherwise the guidelines would also apply to
            // everything drawn later on the context.
            context.PushGuidelineSet(guidelines);
            context.DrawLine(pen, p1, p2);
            context.Pop();
        }
        /// <summary>
        /// Draws an open polyline, stroke only, since DrawGeometry gets a null fill color. It snaps
        /// every vertex with guidelines built from the thickness value read once here; later
        /// changes to that property only reach the bound pen.
        /// </summary>
        public void DrawLines(ColorProperty penColor, DoubleProperty thickness, IEnumerable<Point> points) {
            System.Windows.Point[] wpfPoints = WpfUtils.ToWpfPoints(points);
            GuidelineSet guidelines = CreateGuidlineSet(wpfPoints, thickness.Value);
            GeometryHelper handler = new GeometryHelper();
            PathGeometry geometry = handler.CreatePolylineGeometry(wpfPoints);
            _Context.PushGuidelineSet(guidelines);
            DrawGeometry(null, penColor, thickness, geometry);
            _Context.Pop();
        }
        /// <summary>
        /// Adds one X and one Y guideline per point, each offset by half the thickness. A null
        /// array gives an empty set, so pushing it has no effect on snapping.
        /// </summary>
        private GuidelineSet CreateGuidlineSet(System.Windows.Point[] points, double thickness) {
            GuidelineSet guidelines = new GuidelineSet();
            if (points == null)
                return guidelines;

            double offset = thickness / 2;

            foreach (var point in points) {
                guidelines.GuidelinesX.Add(point.X + offset);
                guidelines.GuidelinesY.Add(point.Y + offset);
            }
            return guidelines;
        }
        /// <summary>
        /// Returns null when there is no pen, because an unstroked rectangle has no edge to snap.
        /// Callers must check for null before pushing. For rect (0,0,100,50) with thickness 2, the
        /// guidelines are X 1 and 101, Y 1 and 51.
        /// </summary>
        private GuidelineSet GetGuidelines(System.Windows.Media.Pen pen, System.Windows.Rect rect) {
            if (pen == null)
                return null;
            double offsetX = pen.Thickness / 2;
            GuidelineSet guidelines = new GuidelineSet() {
                GuidelinesX = { rect.Left + offsetX, rect.Right + offsetX },
                GuidelinesY = { rect.Top + offsetX, rect.Bottom + offsetX }
            };
            return guidelines;
        }
        private void DrawRectangle(System.Windows.Media.Brush fillBrush, System.Windows.Media.Pen pen, System.Windows.Rect rect) {
            DrawRectangle(fillBrush, pen, rect, null);
        }
        /// <summary>
        /// A null cornerRadius draws a square-cornered rectangle. Otherwise its current value is
        /// used for both radii and is read once, not bound. The finally block pops the guidelines
        /// even if drawing throws, keeping the context's push stack balanced.
        /// </summary>
        private void DrawRectangle(System.Windows.Media.Brush fillBrush, System.Windows.Media.Pen pen, System.Windows.Rect rect, DoubleProperty cornerRadius) {
            GuidelineSet guidelines = GetGuidelines(pen, rect);
            if (guidelines != null)
                _Context.PushGuidelineSet(guidelines);
            try {
                if (cornerRadius == null)
                    _Context.DrawRectangle(fillBrush, pen, rect);
                else {
                    _Context.DrawRoundedRectangle(fillBrush, pen, rect, cornerRadius.Value, cornerRadius.Value);
                }
            }
            finally {
                if (guidelines != null)
                    _Context.Pop();
            }
        }
        /// <summary>
        /// This overload supplies a fixed pen thickness of 1.
        /// </summary>
        private void DrawGeometry(ColorProperty fillColor, ColorProperty penColor, PathGeometry geometry) {
            DrawGeometry(fillColor, null, penColor, null, new DoubleProperty(1), geometry);
        }

        private void DrawGeometry(ColorProperty fillColor, ColorProperty penColor, DoubleProperty penThickness, PathGeometry geometry) {
            DrawGeometry(fillColor, null, penColor, null, penThickness, geometry);
        }

        /// <summary>
        /// A null fill color means no fill and a null pen color means no outline; with both null,
        /// the geometry is drawn with nothing visible. Opacity and thickness matter only for the
        /// brush or pen they belong to.
        /// </summary>
        private void DrawGeometry(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, PathGeometry geometry) {
            System.Windows.Media.Brush brush = null;
            if (fillColor != null)
                brush = CreateWpfSolidBrush(fillColor, fillOpacity);
            System.Windows.Media.Pen pen = null;
            if (penColor != null)
                pen = CreateWpfPen(penColor, penOpacity, penThickness);
            _Context.DrawGeometry(brush, pen, geometry);

        }

        public void DrawPixel(ColorProperty penColor, Point p) {
            DrawPixel(penColor, p, null);
        }

        /// <summary>
        /// The rectangle has no pen and is filled with the pen color, so the point's color comes
        /// from the brush.
        /// </summary>
        public void DrawPixel(ColorProperty penColor, Point p, DoubleProperty penOpacity) {
            // A pixel is drawn as a filled 1 x 1 rectangle at the point.
            System.Windows.Point pt = WpfUtils.ToWpfPoint(p);
            _Context.DrawRectangle(CreateWpfSolidBrush(penColor, penOpacity), null, new System.Windows.Rect(pt.X, pt.Y, 1, 1));
        }

        /// <summary>
        /// The DrawLine overloads all end in the six-argument version, defaulting the style to
        /// Solid, opacity to null and thickness to 1.
        /// </summary>
        public void DrawLine(ColorProperty penColor, Point p0, Point p1) {
            DrawLine(penColor, p0, p1, LineStyle.Solid);
        }

        public void DrawLine(ColorProperty penColor, Point p0, Point p1, DoubleProperty penOpacity) {
            DrawLine(penColor, p0, p1, penOpacity, LineStyle.Solid);
        }

        public void DrawLine(ColorProperty penColor, DoubleProperty penThickness, Point p0, Point p1) {
            DrawLine(penColor, penThickness, p0, p1, LineStyle.Solid);
        }

        public void DrawLine(ColorProperty penColor, Point p0, Point p1, DoubleProperty penOpacity, DoubleProperty thickness) {
            DrawLine(penColor, p0, p1, penOpacity, thickness, LineStyle.Solid);
        }

        public void DrawLine(ColorProperty penColor, Point p0, Point p1, LineStyle lineStyle) {
            DrawLine(penColor, p0, p1, null, lineStyle);
        }

        public void DrawLine(ColorProperty penColor, Point p0, Point p1, DoubleProperty penOpacity, LineStyle lineStyle) {
            // The cast turns the constant 1 into a DoubleProperty, giving the default one-unit
            // pen.
            DrawLine(penColor, p0, p1, penOpacity, (DoubleProperty)1d, lineStyle);
        }

        public void DrawLine(ColorProperty penColor, DoubleProperty penThickness, Point p0, Point p1, LineStyle lineStyle) {
            DrawLine(penColor, p0, p1, null, penThickness, lineStyle);
        }

        /// <summary>
        /// The pen is built first so its bound thickness is available to the guideline calculation
        /// inside the private DrawLine.
        /// </summary>
        public void DrawLine(ColorProperty penColor, Point p0, Point p1, DoubleProperty penOpacity, DoubleProperty thickness, LineStyle lineStyle) {
            System.Windows.Media.Pen pen = CreateWpfPen(penColor, penOpacity, thickness);
            pen.DashStyle = ToDashStyle(lineStyle);
            DrawLine(_Context, pen, WpfUtils.ToWpfPoint(p0), WpfUtils.ToWpfPoint(p1));
        }

        /// <summary>
        /// Maps each LineStyle to the matching WPF dash pattern; any value not listed falls back to
        /// a solid line.
        /// </summary>
        private System.Windows.Media.DashStyle ToDashStyle(LineStyle lineStyle) {
            switch (lineStyle) {
                case LineStyle.Solid:
                    return System.Windows.Media.DashStyles.Solid;
                case LineStyle.Dash:
                    return System.Windows.Media.DashStyles.Dash;
                case LineStyle.DashDot:
                    return System.Windows.Media.DashStyles.DashDot;
                case LineStyle.DashDotDot:
                    return System.Windows.Media.DashStyles.DashDotDot;
                case LineStyle.Dot:
                    return System.Windows.Media.DashStyles.Dot;
                default:
                    return System.Windows.Media.DashStyles.Solid;
            }
        }
        /// <summary>
        /// Builds a retained Line element instead of drawing into the context, so the end points
        /// keep tracking the four coordinate properties. Any null coordinate draws nothing. A null
        /// thickness leaves the element's default stroke thickness. A null pen color leaves the
        /// Stroke unset, so the line is not visible.
        /// </summary>
        public void DrawLine(ColorProperty penColor, DoubleProperty x1, DoubleProperty y1, DoubleProperty x2, DoubleProperty y2, DoubleProperty penOpacity, DoubleProperty thickness) {
            if (x1 == null || y1 == null || x2 == null || y2 == null)
                return;
            var line = new System.Windows.Shapes.Line();
            BindProperty<double>(x1, line, System.Windows.Shapes.Line.X1Property);
            BindProperty<double>(y1, line, System.Windows.Shapes.Line.Y1Property);
            BindProperty<double>(x2, line, System.Windows.Shapes.Line.X2Property);
            BindProperty<double>(y2, line, System.Windows.Shapes.Line.Y2Property);
            BindProperty<double>(thickness, line, System.Windows.Shapes.Line.StrokeThicknessProperty);
            if (penColor != null)
                line.Stroke = CreateWpfSolidBrush(penColor, penOpacity);
            _VisualImpl.AddChild(line);
        }
        /// <summary>
        /// Uses a fixed outline thickness of 1.
        /// </summary>
        public void DrawPolygon(ColorProperty fillColor, ColorProperty penColor, IEnumerable<Point> points)
        {
            DrawPolygon(fillColor, penColor, new DoubleProperty(1), points);
        }

        /// <summary>
        /// GeometryHelper turns the points into a polygon path, which is filled and stroked through
        /// DrawGeometry.
        /// </summary>
        public void DrawPolygon(ColorProperty fillColor, ColorProperty penColor, DoubleProperty penThickness, IEnumerable<Point> points) {
            System.Windows.Point[] wpfPoints = WpfUtils.ToWpfPoints(points);
            GeometryHelper handler = new GeometryHelper();
            PathGeometry geometry = handler.CreatePolygonGeometry(wpfPoints);
            DrawGeometry(fillColor, penColor, penThickness, geometry);
        }

        /// <summary>
        /// These overloads forward to the variants without the useDisplayFormat argument.
        /// </summary>
        public void DrawString(string text, string fontName, double emSize, ColorProperty foregroundColor, Point point, bool useDisplayFormat) {
            DrawString(text, fontName, emSize, foregroundColor, point);
        }

        public void DrawString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor, Point point, bool useDisplayFormat) {
            DrawString(text, fontName, emSize, style, foregroundColor, point);
        }

        public void DrawString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor, Rect rect, bool useDisplayFormat) {
            DrawString(text, fontName, emSize, style, foregroundColor, rect);
        }

        /// <summary>
        /// Defaults the style to Regular and then routes through the point overload.
        /// </summary>
        public void DrawString(string text, string fontName, double emSize, ColorProperty foregroundColor, Point point) {
            DrawString(text, fontName, emSize, FontStyle.Regular, foregroundColor, point);
        }
        /// <summary>
        /// Tests a flags value. For Bold|Italic with flag Italic, the AND leaves Italic, which
        /// equals the flag, so it is true.
        /// </summary>
        private bool FlagIsSet(FontStyle value, FontStyle flag) {
            return (value & flag) == flag;
        }
        /// <summary>
        /// A point becomes a zero-size rect, which the rect overload reads as "size the text to its
        /// content".
        /// </summary>
        public void DrawString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor, Point point) {
            DrawString(text, fontName, emSize, style, foregroundColor, new Rect(point, Size.Zero));
        }

        public void DrawString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor, Rect rect) {
            DrawString(text, fontName, emSize, style, false, foregroundColor, rect);
        }

        /// <summary>
        /// Text is placed as a retained TextBlock and not drawn into the context. Only the Italic
        /// and Bold flags are mapped; other style flags have no effect here.
        /// </summary>
        public void DrawString(string text, string fontName, double emSize, FontStyle style, bool wrapText, ColorProperty foregroundColor, Rect rect) {
            System.Windows.FontStyle wpfFontStyle = FlagIsSet(style, FontStyle.Italic) ? 
                System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
            System.Windows.FontWeight wpfWeight = FlagIsSet(style, FontStyle.Bold) ? 
                System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
            System.Windows.FontStretch wpfStretch = System.Windows.FontStretches.Normal;
            System.Windows.Media.FontFamily fontFamily = new System.Windows.Media.FontFamily(fontName);
            System.Windows.Media.FontFamily baseFontWpfFontFamily = new System.Windows.Media.FontFamily("Arial");
            Typeface typeface = new Typeface(fontFamily, wpfFontStyle, wpfWeight, wpfStretch, baseFontWpfFontFamily);
           
            System.Windows.Media.Brush brush = CreateWpfSolidBrush(foregroundColor);
            System.Windows.Point pt = WpfUtils.ToWpfPoint(rect.TopLeft);
            // The requested size is scaled by four thirds before it reaches the TextBlock, so an
            // emSize of 12 gives a FontSize of 16.
            double newEmSize = 1.3333333333333333 * emSize;
            TextBlock tb = new TextBlock();
            
            tb.Text = text;
            tb.FontStyle = wpfFontStyle;
            tb.FontWeight = wpfWeight;
            tb.FontStretch = wpfStretch;
            tb.FontFamily = fontFamily;
            tb.Foreground = brush;
            tb.FontSize = newEmSize;
            // A zero-size rect leaves the TextBlock to size itself to its text. With a real size
            // the block is clipped to it, and it either wraps onto extra lines or cuts the single
            // line with a character ellipsis.
            if (!rect.Size.IsZero) {
                tb.Width = rect.Width;
                tb.Height = rect.Height;
                if (wrapText) {
                    tb.TextTrimming = TextTrimming.None;
                    tb.TextWrapping = TextWrapping.Wrap;
                }
                else {
                    tb.TextTrimming = TextTrimming.CharacterEllipsis;
                    tb.TextWrapping = TextWrapping.NoWrap;
                }
            }
            // Position comes from the Canvas.Left/Top attached properties, which the layout honors
            // only when the element's parent is a Canvas.
            Canvas.SetLeft(tb, pt.X);
            Canvas.SetTop(tb, pt.Y);
            
            _VisualImpl.AddChild(tb);
        }

        /// <summary>
        /// The returned object is the only kind that the IMultiFormattedString drawing overloads
        /// below accept.
        /// </summary>
        public IMultiFormattedString CreateMultiFormattedString() {
            return new WpfMultiFormattedString();
        }

        public void DrawString(IMultiFormattedString formattedString, Point point) {
            DrawString(formattedString, false, new Rect(point, Size.Zero));
        }
        public void DrawString(IMultiFormattedString formattedString, Rect rect) {
            DrawString(formattedString, false, rect);
        }

        public void DrawString(IMultiFormattedString formattedString, bool wrapText, Point point) {
            DrawString(formattedString, wrapText, new Rect(point, Size.Zero));
        }

        /// <summary>
        /// The cast throws InvalidCastException for any IMultiFormattedString that is not a
        /// WpfMultiFormattedString. Sizing, wrapping and placement follow the same rules as the
        /// plain-text overload, but they are applied to the formatted string's own TextBlock.
        /// </summary>
        public void DrawString(IMultiFormattedString formattedString, bool wrapText, Rect rect) {
            WpfMultiFormattedString wpfFormattedString = (WpfMultiFormattedString)formattedString;
            TextBlock tb = wpfFormattedString.TextBlock;
            if (!rect.Size.IsZero) {
                tb.Width = rect.Width;
                tb.Height = rect.Height;
                if (wrapText) {
                    tb.TextTrimming = TextTrimming.None;
                    tb.TextWrapping = TextWrapping.Wrap;
                }
                else {
                    tb.TextTrimming = TextTrimming.CharacterEllipsis;
                    tb.TextWrapping = TextWrapping.NoWrap;
                }
            }
            System.Windows.Point pt = WpfUtils.ToWpfPoint(rect.TopLeft);
            Canvas.SetLeft(tb, pt.X);
            Canvas.SetTop(tb, pt.Y);
            _VisualImpl.AddChild(tb);
        }

        /// <summary>
        /// The DrawBezier overloads default the fill opacity and pen opacity to null and the pen
        /// thickness to 1 before reaching the full version.
        /// </summary>
        public void DrawBezier(ColorProperty fillColor, ColorProperty penColor, IEnumerable<Point> points) {
            DrawBezier(fillColor, null, penColor, null, (DoubleProperty)1d, points);
        }

        public void DrawBezier(ColorProperty fillColor, ColorProperty penColor, DoubleProperty penOpacity, IEnumerable<Point> points) {
            DrawBezier(fillColor, null, penColor, penOpacity, (DoubleProperty)1d, points);
        }

        public void DrawBezier(ColorProperty fillColor, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, IEnumerable<Point> points) {
            DrawBezier(fillColor, null, penColor, penOpacity, penThickness, points);
        }

        public void DrawBezier(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, IEnumerable<Point> points) {
            DrawBezier(fillColor, fillOpacity, penColor, null, (DoubleProperty)1d, points);
        }

        public void DrawBezier(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, IEnumerable<Point> points) {
            DrawBezier(fillColor, fillOpacity, penColor, penOpacity, (DoubleProperty)1d, points);
        }

        /// <summary>
        /// GeometryHelper builds a closed Bezier path from the points, and DrawGeometry applies the
        /// optional fill and outline.
        /// </summary>
        public void DrawBezier(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, IEnumerable<Point> points) {
            System.Windows.Point[] wpfPoints = WpfUtils.ToWpfPoints(points);
            GeometryHelper handler = new GeometryHelper();
            PathGeometry geometry = handler.CreateBezierGeometry(wpfPoints);
            DrawGeometry(fillColor, fillOpacity, penColor, penOpacity, penThickness, geometry);
        }

        public void DrawBezierLine(ColorProperty penColor, IEnumerable<Point> points) {
            DrawBezierLine(penColor, points, 1);
        }

        /// <summary>
        /// Unlike the other pens, this thickness is a plain value assigned once, not a bound
        /// property. The Bezier path is filled with a brush from the platform Transparent color.
        /// </summary>
        public void DrawBezierLine(ColorProperty penColor, IEnumerable<Point> points, double lineWitdh) {
            System.Windows.Point[] wpfPoints = WpfUtils.ToWpfPoints(points);
            GeometryHelper handler = new GeometryHelper();
            PathGeometry geometry = handler.CreateBezierLineGeometry(wpfPoints);
            System.Windows.Media.Brush fillBrush = CreateWpfSolidBrush((ColorProperty)DevExpress.ZenmeRix.Platform.Drawing.Colors.Transparent);
            System.Windows.Media.Pen pen = CreateWpfPen(penColor);
            pen.Thickness = lineWitdh;
            _Context.DrawGeometry(fillBrush, pen, geometry);
        }

        /// <summary>
        /// Requires exactly four points, treated as a cubic Bezier; other counts draw nothing. The
        /// last two points are both shifted by (-3,-2). The curve is drawn from the shifted list,
        /// and the arrow head polygon is computed from the shifted pair (p1, p2) and filled and
        /// outlined in the pen color.
        /// </summary>
        public void DrawBezierLineWithArrowCap(ColorProperty penColor, IEnumerable<Point> points) {
            var pointsAsList = new List<Point>(points);
            if (pointsAsList == null || pointsAsList.Count != 4)
                return;
            var p1 = pointsAsList[2];
            var p2 = pointsAsList[3];
            p1 = p1.Offset(-3, -2);
            p2 = p2.Offset(-3, -2);
            pointsAsList[2] = p1;
            pointsAsList[3] = p2;
            DrawBezierLine(penColor, pointsAsList);
            var list = ArrowCapHelper.CalculateArrowCap(p1, p2);
            DrawPolygon(penColor, penColor, list);
        }

        /// <summary>
        /// Closing the context commits the drawing to the visual. The null check makes repeated
        /// calls do nothing.
        /// </summary>
        public void Dispose() {
            if (_Context == null)
                return;
            _VisualObject = null;
            _Context.Close();
            _Context = null;
        }
        /// <summary>
        /// A gradient fill is used only when both colors are given; with either one missing the
        /// rectangle is unfilled.
        /// </summary>
        public void DrawRectangle(ColorProperty startFillColor, ColorProperty endFillColor, ColorProperty penColor, Rect rect) {
            System.Windows.Media.Brush brush = null;
            if (startFillColor != null && endFillColor != null)
                brush = CreateWpfGradientBrush(startFillColor, endFillColor);
            System.Windows.Media.Pen pen = null;
            if (penColor != null)
                pen = CreateWpfPen(penColor);
            // The WPF Rect(Point, Point) constructor builds the bounding box of the two corners.
            // Reversed corners such as (50,40) and (10,20) still give x 10, y 20, width 40, height
            // 20.
            System.Windows.Rect wpfRect = new System.Windows.Rect(WpfUtils.ToWpfPoint(rect.TopLeft), WpfUtils.ToWpfPoint(rect.BottomRight));
            DrawRectangle(brush, pen, wpfRect);
        }
        public void DrawRectangle(ColorProperty fillColor, ColorProperty penColor, Rect rect) {
            System.Windows.Media.Brush brush = null;
            if (fillColor != null)
                brush = CreateWpfSolidBrush(fillColor);
            System.Windows.Media.Pen pen = null;
            if (penColor != null)
                pen = CreateWpfPen(penColor);
            System.Windows.Rect wpfRect = new System.Windows.Rect(WpfUtils.ToWpfPoint(rect.TopLeft), WpfUtils.ToWpfPoint(rect.BottomRight));
            DrawRectangle(brush, pen, wpfRect);
        }

        public void DrawRectangle(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, Rect rect) {
            DrawRectangle(fillColor, fillOpacity, penColor, penOpacity, penThickness, rect, null);
        }

        /// <summary>
        /// Passes cornerRadius through, so a non-null radius gives a rounded rectangle; the other
        /// overloads here always draw square corners.
        /// </summary>
        public void DrawRectangle(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, Rect rect, DoubleProperty cornerRadius) {
            System.Windows.Media.Brush brush = null;
            if (fillColor != null)
                brush = CreateWpfSolidBrush(fillColor, fillOpacity);
            System.Windows.Media.Pen pen = null;
            if (penColor != null)
                pen = CreateWpfPen(penColor, penOpacity, penThickness);
            System.Windows.Rect wpfRect = new System.Windows.Rect(WpfUtils.ToWpfPoint(rect.TopLeft), WpfUtils.ToWpfPoint(rect.BottomRight));
            DrawRectangle(brush, pen, wpfRect, cornerRadius);
        }

        /// <summary>
        /// x and y are the top-left of the bounding box, so the center is offset by the half sizes.
        /// For x 10, y 20, width 40 and height 30, the center is (30,35) with radii 20 and 15.
        /// </summary>
        public void DrawEllipse(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, double x, double y, double width, double height) {
            System.Windows.Media.Brush brush = null;
            if (fillColor != null)
                brush = CreateWpfSolidBrush(fillColor, fillOpacity);
            System.Windows.Media.Pen pen = null;
            if (penColor != null)
                pen = CreateWpfPen(penColor, penOpacity, penThickness);
            double radiusX = width / 2;
            double radiusY = height / 2;
            _Context.DrawEllipse(brush, pen, new System.Windows.Point(x + radiusX, y + radiusY), radiusX, radiusY);
        }

        /// <summary>
        /// Unlike DrawEllipse, (x, y) is the center here, and the radii are bound properties that
        /// keep the circle in step with later changes. The fill brush is built from Color.Zero.
        /// </summary>
        public void DrawCircumference(ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, double x, double y, DoubleProperty radiusX, DoubleProperty radiusY) {
            System.Windows.Media.Brush brush = CreateWpfSolidBrush(new ColorProperty(DevExpress.ZenmeRix.Platform.Drawing.Color.Zero));
            System.Windows.Media.Pen pen = null;
            if (penColor != null)
                pen = CreateWpfPen(penColor, penOpacity, penThickness);
            EllipseGeometry ellipse = new EllipseGeometry();
            ellipse.Center = new System.Windows.Point(x, y);
            BindProperty<double>(radiusX, ellipse, EllipseGeometry.RadiusXProperty);
            BindProperty<double>(radiusY, ellipse, EllipseGeometry.RadiusYProperty);
            _Context.DrawGeometry(brush, pen, ellipse);
        }

        public void DrawImage(DevExpress.ZenmeRix.Platform.Drawing.Image image, Rect rect) {
            if (image == null)
                return;
            // Only bitmap sources can be redrawn here; any other ImageSource, such as a
            // DrawingImage, is skipped without drawing.
            System.Windows.Media.Imaging.BitmapSource wpfImageSource = image.ConvertTo<ImageSource>() as System.Windows.Media.Imaging.BitmapSource;
            if (wpfImageSource == null)
                return;
            // The pixels are copied into a new bitmap at 96 DPI, keeping the same format and
            // palette.
            double dpi = 96;
            int width = wpfImageSource.PixelWidth;
            int height = wpfImageSource.PixelHeight;
            // The row size in bytes is rounded up to whole bytes. For width 10 at 24 bits per
            // pixel it is (240+7)/8 = 30; for width 3 at 1 bit per pixel it is (3+7)/8 = 1.
            int stride = (width * wpfImageSource.Format.BitsPerPixel + 7) / 8;
            byte[] pixelData = new byte[stride * height];
            wpfImageSource.CopyPixels(pixelData, stride, 0);
            System.Windows.Media.Imaging.BitmapSource newBitmap = System.Windows.Media.Imaging.BitmapSource.Create(width, height, dpi, dpi, wpfImageSource.Format, wpfImageSource.Palette, pixelData, stride);
            System.Windows.Rect wpfRect = rect.ConvertTo<System.Windows.Rect>();
            _Context.DrawImage(newBitmap, wpfRect);
        }
        /// <summary>
        /// Returns a new platform image cut to rect. It returns null when the image is null, is not
        /// a bitmap, or the rect converts to an empty Int32Rect.
        /// </summary>
        public DevExpress.ZenmeRix.Platform.Drawing.Image GetCroppedImage(DevExpress.ZenmeRix.Platform.Drawing.Image image, Rect rect) {
            if(image == null) return null;

            System.Windows.Media.Imaging.BitmapSource wpfImageSource = image.ConvertTo<ImageSource>() as System.Windows.Media.Imaging.BitmapSource;
            if(wpfImageSource == null) return null;
            
            var intRect = rect.ConvertTo<System.Windows.Int32Rect>();
            if(intRect.IsEmpty) return null;

            var croppedBitmap = new System.Windows.Media.Imaging.CroppedBitmap(wpfImageSource, intRect);
            return Image.ConvertFrom(croppedBitmap);
        }
        /// <summary>
        /// An empty source rect means the whole image. Otherwise the source is cropped first and
        /// then drawn through the plain overload, which copies the cropped pixels again at 96 DPI.
        /// </summary>
        public void DrawImage(DevExpress.ZenmeRix.Platform.Drawing.Image image, Rect destRect, Rect srcRect) {
            if (image == null)
                return;
            if(srcRect.IsEmpty) {
                DrawImage(image, destRect);
            } else {
                
                System.Windows.Media.Imaging.BitmapSource wpfImageSource = image.ConvertTo<ImageSource>() as System.Windows.Media.Imaging.BitmapSource;
                if(wpfImageSource == null)
                    return;
                var intRect = srcRect.ConvertTo<System.Windows.Int32Rect>();
                if(intRect.IsEmpty) return;
                var croppedBitmap = new System.Windows.Media.Imaging.CroppedBitmap(wpfImageSource, intRect);
                Image drawImage = Image.ConvertFrom(croppedBitmap);
                DrawImage(drawImage, destRect);
            }
        }
        /// <summary>
        /// Without an opacity the image is drawn directly. With one, the image becomes an
        /// ImageBrush painting the rectangle, so opacity can be bound. The initial value is set
        /// before binding so the brush starts at the current opacity.
        /// </summary>
        public void DrawImage(DevExpress.ZenmeRix.Platform.Drawing.Image image, Rect rect, DoubleProperty imageOpacity) {
            if (image == null)
                return;
            System.Windows.Media.ImageSource wpfImageSource = image.ConvertTo<ImageSource>();
            if (wpfImageSource == null)
                return;
            System.Windows.Rect wpfRect = rect.ConvertTo<System.Windows.Rect>();
            if (imageOpacity == null) {
                _Context.DrawImage(wpfImageSource, wpfRect);
                return;
            }
            System.Windows.Media.ImageBrush brush = new System.Windows.Media.ImageBrush(wpfImageSource);
            brush.Opacity = imageOpacity.Value;
            BindProperty<double>(imageOpacity, brush, System.Windows.Media.Brush.OpacityProperty);
            _Context.DrawRectangle(brush, null, wpfRect);
        }
        /// <summary>
        /// Replaces the caller's image, through the ref parameter, with a new drawing-based image
        /// of the same Width and Height filled with the given color. The source bitmap's pixels are
        /// not modified. A null image, or one that converts to no ImageSource, is left untouched.
        /// </summary>
        public void ClearImage(ColorProperty color, ref DevExpress.ZenmeRix.Platform.Drawing.Image image) {
            if (image == null)
                return;
            System.Windows.Media.ImageSource wpfImageSource = image.ConvertTo<ImageSource>();
            if (wpfImageSource == null)
                return;
            Color wpfColor = color.Value.ConvertTo<Color>();

            GeometryHelper handler = new GeometryHelper();
            RectangleGeometry geometry = handler.CreateRectangleGeometry(0, 0, image.Width, image.Height);
            SolidColorBrush brush = new SolidColorBrush(wpfColor);
            GeometryDrawing drawing = new GeometryDrawing(brush, null, geometry);
            DrawingImage drawingImage = new DrawingImage(drawing);
            image = Image.ConvertFrom(drawingImage);
        }
        /// <summary>
        /// The corner is a retained shape built from the current values and then bound, so later
        /// changes to the corner point, side length or thickness move and resize it. The same side
        /// length drives both the width and the height of the corner.
        /// </summary>
        public void DrawCorner(CornerDirection direction, ColorProperty penColor, DoubleProperty penThickness, DoubleProperty penOpacity, DoubleProperty sideLengthProperty, PointProperty cornerPointProperty) {
            if (cornerPointProperty == null || sideLengthProperty == null)
                return;
            System.Windows.Media.Brush brush = CreateWpfSolidBrush(penColor, penOpacity);
            System.Windows.Point cornerPoint = cornerPointProperty.Value.ConvertTo<System.Windows.Point>();
            double sideLength = sideLengthProperty.Value;
            double thickness = penThickness.Value;
            CornerShape shape = new CornerShape(cornerPoint, sideLength, direction, brush, thickness);
            BindProperty<System.Windows.Point>(cornerPointProperty, shape, CornerShape.CornerPointProperty);
            BindProperty<double>(sideLengthProperty, shape, CornerShape.WidthCornerProperty);
            BindProperty<double>(sideLengthProperty, shape, CornerShape.HeightCornerProperty);
            BindProperty<double>(penThickness, shape, System.Windows.Shapes.Shape.StrokeThicknessProperty);
            _VisualImpl.AddChild(shape);
        }
        /// <summary>
        /// The values are read once and not bound, so later changes to these properties do not
        /// update the bar.
        /// </summary>
        public void DrawSelectionBar(CornerDirection direction, ColorProperty penColor, DoubleProperty penThickness, DoubleProperty widthProperty, DoubleProperty heightProperty, PointProperty cornerPointProperty) {
            if (cornerPointProperty == null || widthProperty == null)
                return;
            System.Windows.Point cornerPoint = cornerPointProperty.Value.ConvertTo<System.Windows.Point>();
            double width = widthProperty.Value;
            double height = heightProperty.Value;
            double thickness = penThickness.Value;
            System.Windows.Media.Brush brush = CreateWpfSolidBrush(penColor);
            CornerShape shape = new CornerShape(cornerPoint, width, height, direction, brush, thickness);
            _VisualImpl.AddChild(shape);
        }
        /// <summary>
        /// The arrow is built at the origin, and its position comes entirely from the wrapper
        /// canvas bound in BindArrow. Hit testing is disabled so the arrow does not take mouse
        /// input.
        /// </summary>
        public void DrawArrow(ColorProperty fillColorProperty, ColorProperty borderColorProperty, double fillColorOpacity, double doubleColorOpacity, ConvertablePointProperty startPoint, DoubleProperty sideLength, double angle) {
            if (startPoint == null || sideLength == null)
                return;
            System.Windows.Media.Color fillColor = fillColorProperty.Value.ConvertTo<Color>();
            System.Windows.Media.Color borderColor = borderColorProperty.Value.ConvertTo<Color>();
            ArrowShape shape = new ArrowShape(new System.Windows.Point(0, 0), sideLength.Value, fillColor, borderColor, fillColorOpacity, doubleColorOpacity, angle);
            shape.IsHitTestVisible = false;
            BindArrow(shape, startPoint);
        }
        /// <summary>
        /// The start point's X and Y feed Canvas.Left and Canvas.Top of the wrapper canvas, which
        /// moves the arrow without rebuilding it.
        /// </summary>
        private void BindArrow(ArrowShape arrowShape, ConvertablePointProperty startPoint) {
            Canvas wrapperCanvas = WrapShape(arrowShape);
            wrapperCanvas.IsHitTestVisible = false;
            WpfPropertyValueProvider<double> xValueProviderWithShift = new WpfPropertyValueProvider<double>(wrapperCanvas, Canvas.LeftProperty);
            startPoint.RegisterXValueProvider(xValueProviderWithShift);
            WpfPropertyValueProvider<double> yValueProviderWithShift = new WpfPropertyValueProvider<double>(wrapperCanvas, Canvas.TopProperty);
            startPoint.RegisterYValueProvider(yValueProviderWithShift);
            _VisualImpl.AddChild(wrapperCanvas);
        }
        private Canvas WrapShape(System.Windows.Shapes.Shape shape) {
            return new Canvas() {
                Children = { shape }
            };
        }


        /// <summary>
        /// A retained Rectangle element whose position and size follow the four properties through
        /// Canvas.Left/Top and Width/Height. Any of them null means nothing is drawn. A null pen or
        /// fill color leaves Stroke or Fill unset.
        /// </summary>
        public void DrawRectangle(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, DoubleProperty left, DoubleProperty top, DoubleProperty width, DoubleProperty height) {
            if (left == null || top == null || width == null || height == null)
                return;
            var rectangle = new System.Windows.Shapes.Rectangle();
            BindProperty<double>(left, rectangle, Canvas.LeftProperty);
            BindProperty<double>(top, rectangle, Canvas.TopProperty);
            BindProperty<double>(width, rectangle, System.Windows.Shapes.Rectangle.WidthProperty);
            BindProperty<double>(height, rectangle, System.Windows.Shapes.Rectangle.HeightProperty);
            BindProperty<double>(penThickness, rectangle, System.Windows.Shapes.Rectangle.StrokeThicknessProperty);
            if (penColor != null)
                rectangle.Stroke = CreateWpfSolidBrush(penColor, penOpacity);
            if (fillColor != null)
                rectangle.Fill = CreateWpfSolidBrush(fillColor, fillOpacity);
            _VisualImpl.AddChild(rectangle);
        }

        /// <summary>
        /// Only UIElements are added; any other object is ignored without error.
        /// </summary>
        public void DrawObject<TObject>(TObject obj) {
            var element = obj as System.Windows.UIElement;
            if (element != null)
                _VisualImpl.AddChild(element);
        }

        /// <summary>
        /// The MeasureString overloads all defer to PlatformEngine, defaulting the style to Regular
        /// and useDisplayFormat to false.
        /// </summary>
        public Size MeasureString(string text, string fontName, double fontSize) {
            return PlatformEngine.MeasureString(this, text, fontName, fontSize, FontStyle.Regular, false);
        }

        public Size MeasureString(string text, string fontName, double fontSize, FontStyle fontStyle) {
            return PlatformEngine.MeasureString(this, text, fontName, fontSize, fontStyle, false);
        }

        public Size MeasureString(string text, string fontName, double fontSize, bool useDisplayFormat) {
            return PlatformEngine.MeasureString(this, text, fontName, fontSize, FontStyle.Regular, useDisplayFormat);
        }

        public Size MeasureString(string text, string fontName, double fontSize, FontStyle fontStyle, bool useDisplayFormat) {
            return PlatformEngine.MeasureString(this, text, fontName, fontSize, fontStyle, useDisplayFormat);
        }

        public void OverlayText(string text, int lineNumber, int offset, ColorProperty textColor, bool bold) {
            throw new NotImplementedException("IDrawingSurface.OverlayText method is not implemented for WPF platform.");
        }

        /// <summary>
        /// Sets the clip on the whole visual, so it applies to everything drawn into it, including
        /// content drawn before this call.
        /// </summary>
        public void Clip(Rect region) {
           _VisualObject.Clip = new RectangleGeometry(region.ConvertTo<System.Windows.Rect>());
        }
    }
}
