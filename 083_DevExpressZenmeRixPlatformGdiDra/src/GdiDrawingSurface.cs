/*
 * Drawing requests are recorded here rather than painted at once. Each public draw method binds
 * the property arguments it uses through BindProperty, wraps its arguments in an action object and
 * passes that action to the wrapped container through AddDrawingAction. Most overloads only fill
 * in defaults (solid line style, thickness 1, Regular font style, null opacity, no display format,
 * no wrapping) and pass everything on to a fuller overload, which does the binding and recording.
 * The class also implements the container interface itself by forwarding to the same wrapped
 * container, so it can be handed on as a container; MeasureString does this by passing itself to
 * PlatformEngine. Dispose closes the wrapped container and clears the reference, so drawing calls
 * must come before Dispose.
 */
namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing
{
    using DevExpress.ZenmeRix.Platform.Drawing;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Acts both as the drawing surface callers draw on and as a container that passes every
    /// request on to the inner one.
    /// </summary>
    internal class GdiDrawingSurface : IDrawingSurface, IDisposable, IDrawingActionContainter
    {
        /// <summary>
        /// Receives every action and binding this surface produces; set by the constructor and set
        /// to null by Dispose.
        /// </summary>
        private IDrawingActionContainter _Container;

        /// <summary>
        /// The container is stored as given, with no null check, and is used by every later draw
        /// call.
        /// </summary>
        public GdiDrawingSurface(IDrawingActionContainter obj)
        {
            _Container = obj;
        }

        private void AddDrawingAction(Actions.DrawingAction action)
        {
            _Container.AddDrawingAction(action);
        }

        /// <summary>
        /// Null is skipped here, so overloads can pass optional arguments such as a missing opacity
        /// without checking them first.
        /// </summary>
        private void BindProperty(Property p)
        {
            if (p != null)
                _Container.BindProperty(p);
        }

        /// <summary>
        /// These explicit interface members forward to the same private helpers, so a null property
        /// bound through the interface is skipped as well.
        /// </summary>
        void IDrawingActionContainter.AddDrawingAction(Actions.DrawingAction action)
        {
            AddDrawingAction(action);
        }

        void IDrawingActionContainter.BindProperty(Property p)
        {
            BindProperty(p);
        }

        object IDrawingActionContainter.BeginContainer(Point location, Size size)
        {
            return _Container.BeginContainer(location, size);
        }

        void IDrawingActionContainter.EndContainer(object obj)
        {
            _Container.EndContainer(obj);
        }

        /// <summary>
        /// The null check lets Close be called after Dispose has cleared the container without
        /// throwing.
        /// </summary>
        void IDrawingActionContainter.Close()
        {
            if (_Container != null)
                _Container.Close();
        }


        public void DrawPixel(ColorProperty penColor, Point p)
        {
            DrawPixel(penColor, p, null);
        }
        /// <summary>
        /// Color and opacity are bound before the action is added; a null opacity is not bound but
        /// is still stored in the action.
        /// </summary>
        public void DrawPixel(ColorProperty penColor, Point p, DoubleProperty penOpacity)
        {
            BindProperty(penColor);
            BindProperty(penOpacity);
            AddDrawingAction(new Actions.DrawPixelAction(penColor, penOpacity, p));
        }

        public void DrawLine(ColorProperty penColor, Point p0, Point p1)
        {
            DrawLine(penColor, p0, p1, LineStyle.Solid);
        }
        public void DrawLine(ColorProperty penColor, Point p0, Point p1, DoubleProperty penOpacity)
        {
            DrawLine(penColor, p0, p1, penOpacity, LineStyle.Solid);
        }
        public void DrawLine(ColorProperty penColor, DoubleProperty penThickness, Point p0, Point p1)
        {
            DrawLine(penColor, penThickness, p0, p1, LineStyle.Solid);
        }
        public void DrawLine(ColorProperty penColor, Point p0, Point p1, DoubleProperty penOpacity, DoubleProperty thickness)
        {
            DrawLine(penColor, p0, p1, penOpacity, thickness, LineStyle.Solid);
        }
        public void DrawLine(ColorProperty penColor, Point p0, Point p1, LineStyle lineStyle)
        {
            DrawLine(penColor, p0, p1, null, lineStyle);
        }
        /// <summary>
        /// The literal 1.0 can only match the six-argument overload that takes a DoubleProperty
        /// thickness, so it relies on a conversion from double to DoubleProperty.
        /// </summary>
        public void DrawLine(ColorProperty penColor, Point p0, Point p1, DoubleProperty penOpacity, LineStyle lineStyle)
        {
            DrawLine(penColor, p0, p1, penOpacity, 1.0, lineStyle);
        }
        public void DrawLine(ColorProperty penColor, DoubleProperty penThickness, Point p0, Point p1, LineStyle lineStyle)
        {
            DrawLine(penColor, p0, p1, null, penThickness, lineStyle);
        }
        /// <summary>
        /// Every line overload that takes Point ends here; color, opacity and thickness are bound,
        /// and the action keeps the properties themselves along with the end points and style.
        /// </summary>
        public void DrawLine(ColorProperty penColor, Point p0, Point p1, DoubleProperty penOpacity, DoubleProperty thickness, LineStyle lineStyle)
        {
            BindProperty(penColor);
            BindProperty(penOpacity);
            BindProperty(thickness);
            AddDrawingAction(new Actions.DrawLineAction(penColor, penOpacity, thickness, p0, p1, lineStyle));
        }
        /// <summary>
        /// If any coordinate property is null, nothing is recorded. The four coordinates are bound,
        /// but the line itself is built from their current Value, so the action holds fixed points.
        /// </summary>
        public void DrawLine(ColorProperty penColor, DoubleProperty x1, DoubleProperty y1, DoubleProperty x2, DoubleProperty y2, DoubleProperty penOpacity, DoubleProperty thickness)
        {
            if (x1 == null || y1 == null || x2 == null || y2 == null) return;
            BindProperty(x1);
            BindProperty(y1);
            BindProperty(x2);
            BindProperty(y2);
            BindProperty(thickness);
            // This DrawLineAction constructor takes no line style argument.
            AddDrawingAction(new Actions.DrawLineAction(penColor, penOpacity, thickness,
                new Point((double)x1.Value, (double)y1.Value),
                new Point((double)x2.Value, (double)y2.Value)
                ));
        }

        /// <summary>
        /// The points sequence is passed to the action as given, without being copied.
        /// </summary>
        public void DrawLines(ColorProperty penColor, DoubleProperty thickness, IEnumerable<Point> points)
        {
            BindProperty(penColor);
            BindProperty(thickness);
            AddDrawingAction(new Actions.DrawLinesAction(penColor, thickness, points));
        }

        /// <summary>
        /// The outline thickness defaults to a new DoubleProperty of 1.
        /// </summary>
        public void DrawPolygon(ColorProperty fillColor, ColorProperty penColor, IEnumerable<Point> points)
        {
            DrawPolygon(fillColor, penColor, new DoubleProperty(1d), points);
        }
        /// <summary>
        /// Either color may be null, and that part is then skipped; with both null nothing is
        /// recorded. When both are present, the fill action is added before the outline action.
        /// </summary>
        public void DrawPolygon(ColorProperty fillColor, ColorProperty penColor, DoubleProperty penThickness, IEnumerable<Point> points)
        {
            if (fillColor != null)
            {
                BindProperty(fillColor);
                AddDrawingAction(new Actions.FillPolygonAction(fillColor, points));
            }

            if (penColor != null)
            {
                BindProperty(penColor);
                AddDrawingAction(new Actions.DrawPolygonAction(penColor, penThickness, points));
            }

        }
        /// <summary>
        /// The emSize argument is narrowed to float when the action is built; these shorter
        /// overloads supply Regular style, display format off and wrapping off.
        /// </summary>
        public void DrawString(string text, string fontName, double emSize, ColorProperty foregroundColor, Point point)
        {
            DrawString(text, fontName, emSize, FontStyle.Regular, foregroundColor, point);
        }
        public void DrawString(string text, string fontName, double emSize, ColorProperty foregroundColor, Point point, bool useDisplayFormat)
        {
            DrawString(text, fontName, emSize, FontStyle.Regular, foregroundColor, point, useDisplayFormat);
        }
        public void DrawString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor, Point point)
        {
            DrawString(text, fontName, emSize, style, foregroundColor, point, false);
        }
        public void DrawString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor, Rect rect)
        {
            DrawString(text, fontName, emSize, style, foregroundColor, rect, false);
        }
        public void DrawString(string text, string fontName, double emSize, FontStyle style, bool wrapText, ColorProperty foregroundColor, Rect rect)
        {
            DrawString(text, fontName, emSize, style, foregroundColor, rect, false, wrapText);
        }
        /// <summary>
        /// The text is placed at a point; the overloads below place it in a rectangle instead.
        /// </summary>
        public void DrawString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor, Point point, bool useDisplayFormat)
        {
            BindProperty(foregroundColor);
            AddDrawingAction(new Actions.DrawStringAction(text, fontName, (float)emSize, style, foregroundColor, point, useDisplayFormat));
        }
        public void DrawString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor, Rect rect, bool useDisplayFormat)
        {
            BindProperty(foregroundColor);
            AddDrawingAction(new Actions.DrawStringAction(text, fontName, (float)emSize, style, foregroundColor, rect, useDisplayFormat));
        }
        /// <summary>
        /// Only this rectangle overload passes the wrap flag on to the action.
        /// </summary>
        public void DrawString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor, Rect rect, bool useDisplayFormat, bool wrapText)
        {
            BindProperty(foregroundColor);
            AddDrawingAction(new Actions.DrawStringAction(text, fontName, (float)emSize, style, foregroundColor, rect, useDisplayFormat, wrapText));
        }

        /// <summary>
        /// The multi-format DrawString overloads cast their argument to GdiMultiFormattedString, so
        /// they need an object created here; an object of another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public IMultiFormattedString CreateMultiFormattedString()
        {
            return new GdiMultiFormattedString();
        }
        /// <summary>
        /// A point is turned into a rectangle of size zero at that location.
        /// </summary>
        public void DrawString(IMultiFormattedString formattedString, Point point)
        {
            DrawString(formattedString, false, new Rect(point, Size.Zero));
        }
        public void DrawString(IMultiFormattedString formattedString, Rect rect)
        {
            DrawString(formattedString, false, rect);
        }
        public void DrawString(IMultiFormattedString formattedString, bool wrapText, Point point)
        {
            DrawString(formattedString, wrapText, new Rect(point, Size.Zero));
        
        }
        /// <summary>
        /// The parts are laid out left to right on one line. Each part is drawn in the current
        /// rectangle, measured with Regular display settings, and then the rectangle moves right by
        /// the measured width and gets narrower by the same amount. For example, a rectangle at
        /// (10, 5) with width 100 and a first part measured 30 wide leaves the next part at (40, 5)
        /// with width 70.
        /// </summary>
        public void DrawString(IMultiFormattedString formattedString, bool wrapText, Rect rect)
        {
            var g = (GdiMultiFormattedString)formattedString;
            Size r;
            foreach (var p in g.FormattedParts)
            {
                DrawString(p.Text, p.FontName, p.Size, p.Style, p.ForegroundColor, rect);
                r = MeasureString(p.Text, p.FontName, p.Size, p.Style, false);
                rect = new Rect(rect.Location.Offset((double)r.Width, 0), 
                    new Size((Coordinate)(rect.Width - (double)r.Width), (Coordinate)rect.Height));
            }
        }

        /// <summary>
        /// Fill opacity, pen opacity and pen thickness each default to a new DoubleProperty of 1.
        /// </summary>
        public void DrawBezier(ColorProperty fillColor, ColorProperty penColor, IEnumerable<Point> points)
        {
            DrawBezier(fillColor, new DoubleProperty(1), penColor, new DoubleProperty(1), new DoubleProperty(1), points);
        }
        public void DrawBezier(ColorProperty fillColor, ColorProperty penColor, DoubleProperty penOpacity, IEnumerable<Point> points)
        {
            DrawBezier(fillColor, new DoubleProperty(1), penColor, penOpacity, new DoubleProperty(1), points);
        }
        public void DrawBezier(ColorProperty fillColor, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, IEnumerable<Point> points)
        {
            DrawBezier(fillColor, new DoubleProperty(1), penColor, penOpacity, penThickness, points);
        }
        public void DrawBezier(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, IEnumerable<Point> points)
        {
            DrawBezier(fillColor, fillOpacity, penColor, new DoubleProperty(1), new DoubleProperty(1), points);
        }
        public void DrawBezier(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, IEnumerable<Point> points)
        {
            DrawBezier(fillColor, fillOpacity, penColor, penOpacity, new DoubleProperty(1), points);
        }
        /// <summary>
        /// The fill is added only when fillColor is present, and it comes first. The outline action
        /// is always added, even when penColor is null, since BindProperty only skips the binding
        /// step.
        /// </summary>
        public void DrawBezier(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, IEnumerable<Point> points)
        {
            if (fillColor != null)
            {
                BindProperty(fillColor);
                AddDrawingAction(new Actions.FillBezierAction(fillColor, fillOpacity, points));
            }

            BindProperty(penColor);
            AddDrawingAction(new Actions.DrawBezierAction(penColor, penOpacity, penThickness, points));
        }
        public void DrawBezierLine(ColorProperty penColor, IEnumerable<Point> points)
        {
            DrawBezierLine(penColor, points, 1d);
        }
        /// <summary>
        /// The width is a plain double, so unlike the property arguments nothing is bound for it.
        /// </summary>
        public void DrawBezierLine(ColorProperty penColor, IEnumerable<Point> points, double lineWidth)
        {
            BindProperty(penColor);
            AddDrawingAction(new Actions.DrawBezierLineAction(penColor, points, lineWidth));
        }
        /// <summary>
        /// The curve is drawn first. The points are then copied into a list, and only a curve given
        /// by exactly four points gets an arrowhead. The arrowhead is worked out from the segment
        /// from the third point to the fourth, so it points along the end of the curve, and it is
        /// filled and outlined in the pen color.
        /// </summary>
        public void DrawBezierLineWithArrowCap(ColorProperty penColor, IEnumerable<Point> points)
        {
            DrawBezierLine(penColor, points);
            var p = new List<Point>(points);
            if (p == null || p.Count != 4) return;
            var list = ArrowCapHelper.CalculateArrowCap(p[2], p[3]);
            DrawPolygon(penColor, penColor, list);
        }

        /// <summary>
        /// The container is closed before the reference is cleared; a second call finds null and
        /// does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_Container != null)
                _Container.Close();
            _Container = null;
        }

        /// <summary>
        /// Gradient variant: both end colors of the fill are bound, and the pen color goes straight
        /// into the action.
        /// </summary>
        public void DrawRectangle(ColorProperty startFillColor, ColorProperty endFillColor, ColorProperty penColor, Rect rect)
        {
            BindProperty(startFillColor);
            BindProperty(endFillColor);
            var action = new Actions.DrawRectangleAction(startFillColor, endFillColor, penColor, rect);
            AddDrawingAction(action);
        }
        public void DrawRectangle(ColorProperty fillColor, ColorProperty penColor, Rect rect)
        {
            BindProperty(fillColor);
            BindProperty(penColor);
            var action = new Actions.DrawRectangleAction(fillColor, penColor, rect);
            AddDrawingAction(action);
        }
        public void DrawRectangle(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, Rect rect)
        {
            DrawRectangle(fillColor, fillOpacity, penColor, penOpacity, penThickness, rect, null);
        }
        /// <summary>
        /// The corner radius is set on the action after it is built and is not bound; the shorter
        /// overload leaves it null.
        /// </summary>
        public void DrawRectangle(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, Rect rect, DoubleProperty corderRadius)
        {
            BindProperty(fillColor);
            BindProperty(penColor);
            BindProperty(penThickness);
            BindProperty(fillOpacity);
            BindProperty(penOpacity);
            var action = new Actions.DrawRectangleAction(fillColor, fillOpacity, penColor, penOpacity, penThickness, rect);
            action.CornerRadius = corderRadius;
            AddDrawingAction(action);
        }

        /// <summary>
        /// The bounding box becomes a center and two radii. For example, x 10, y 20, width 40,
        /// height 30 gives rx 20, ry 15 and a center at (30, 35). These four values are wrapped in
        /// new properties, so they stay fixed.
        /// </summary>
        public void DrawEllipse(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, double x, double y, double width, double height)
        {
            BindProperty(fillColor);
            BindProperty(penColor);
            BindProperty(penThickness);
            BindProperty(penOpacity);
            var rx = width / 2d;
            var ry = height / 2d;
            AddDrawingAction(new Actions.DrawEllipseAction(fillColor, penColor, penThickness, penOpacity, new DoubleProperty(x + rx), new DoubleProperty(y + ry), new DoubleProperty(rx), new DoubleProperty(ry)));
        }
        /// <summary>
        /// A null fill makes this an outline only. The radius properties are bound, while the
        /// center is wrapped as fixed values.
        /// </summary>
        public void DrawCircumference(ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, double centerX, double centerY, DoubleProperty radiusX, DoubleProperty radiusY)
        {
            BindProperty(penColor);
            BindProperty(penOpacity);
            BindProperty(penThickness);
            BindProperty(radiusX);
            BindProperty(radiusY);
            AddDrawingAction(new Actions.DrawEllipseAction(
                null,
                penColor,
                penThickness,
                penOpacity,
                new DoubleProperty(centerX),
                new DoubleProperty(centerY),
                radiusX,
                radiusY));
        }

        /// <summary>
        /// Runs at once, with no action recorded. The image is converted to a GDI+ Bitmap and the
        /// region is copied with the source pixel format. Null is returned when the image is null
        /// or cannot be converted. Bitmap.Clone requires the rectangle to lie within the bitmap.
        /// </summary>
        public Image GetCroppedImage(Image image, Rect rect)
        {
            if (image == null)
                return null;
            var image1 = image.ConvertTo<System.Drawing.Bitmap>();
            if (image1 == null)
                return null;
            var rectangle = rect.ConvertTo<System.Drawing.Rectangle>();
            var destBitmap = image1.Clone(rectangle, image1.PixelFormat);
            return Image.ConvertFrom(destBitmap);
        }

        public void DrawImage(Image image, Rect rect)
        {
            DrawImage(image, rect, null);
        }
        public void DrawImage(Image image, Rect destRect, Rect srcRect)
        {
            DrawImage(image, destRect, srcRect, null);
        }
        /// <summary>
        /// Passes Rect.Empty as the source rectangle.
        /// </summary>
        public void DrawImage(Image image, Rect rect, DoubleProperty imageOpacity)
        {
            DrawImage(image, rect, Rect.Empty, imageOpacity);
        }
        /// <summary>
        /// Both image and rectangles are converted to System.Drawing types when the call is made;
        /// nothing is recorded for a null image or one that cannot be converted. Only the opacity
        /// is bound.
        /// </summary>
        public void DrawImage(Image image, Rect destRect, Rect srcRect, DoubleProperty imageOpacity)
        {
            if (image == null)
                return;

            var image1 = image.ConvertTo<System.Drawing.Image>();
            if (image1 == null)
                return;

            var dRect = destRect.ConvertTo<System.Drawing.RectangleF>();
            var sRect = srcRect.ConvertTo<System.Drawing.RectangleF>();

            BindProperty(imageOpacity);
            AddDrawingAction(new Actions.DrawImageAction(image1, dRect, sRect, imageOpacity));
        }

        /// <summary>
        /// The clear is only recorded as an action that holds the converted image. The caller's
        /// reference is then replaced with a wrapper around that same converted object.
        /// </summary>
        public void ClearImage(ColorProperty color, ref Image image)
        {
            if (image == null)
                return;

            var img = image.ConvertTo<System.Drawing.Image>();
            if (img == null)
                return;

            AddDrawingAction(new Actions.ClearImageAction(img, color));
            image = Image.ConvertFrom(img);
        }

        /// <summary>
        /// All five property arguments are bound, including the corner point, so the action holds
        /// live properties rather than copies of their values.
        /// </summary>
        public void DrawCorner(CornerDirection direction, ColorProperty penColor, DoubleProperty penThickness, DoubleProperty penOpacity, DoubleProperty sideLength, PointProperty cornerPoint)
        {
            BindProperty(penColor);
            BindProperty(penThickness);
            BindProperty(penOpacity);
            BindProperty(sideLength);
            BindProperty(cornerPoint);
            AddDrawingAction(new Actions.DrawCornerAction(direction, penColor, penThickness, penOpacity, sideLength, cornerPoint));
        }

        /// <summary>
        /// Reuses the corner action through its width-and-height constructor with no opacity; only
        /// the pen color is bound.
        /// </summary>
        public void DrawSelectionBar(CornerDirection direction, ColorProperty penColor, DoubleProperty penThickness, DoubleProperty widthProperty, DoubleProperty heightProperty, PointProperty cornerPoint)
        {
            BindProperty(penColor);
            AddDrawingAction(new Actions.DrawCornerAction(direction, penColor, penThickness, null, widthProperty, heightProperty, cornerPoint));
        }

        /// <summary>
        /// The two colors are read from Value when the call is made, so the action stores fixed
        /// colors; only the start point and side length stay bound.
        /// </summary>
        public void DrawArrow(ColorProperty fillColor, ColorProperty borderColor, double fillColorOpacity, double borderColorOpacity, ConvertablePointProperty startPoint, DoubleProperty sideLength, double angle)
        {
            BindProperty(startPoint);
            BindProperty(sideLength);
            AddDrawingAction(new Actions.DrawArrowAction(fillColor.Value,
                    borderColor.Value,
                    fillColorOpacity,
                    borderColorOpacity,
                    startPoint,
                    sideLength,
                    angle));
        }

        /// <summary>
        /// Nothing is recorded if any edge property is null. The four properties are bound, but the
        /// rectangle is built from their current values.
        /// </summary>
        public void DrawRectangle(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, DoubleProperty left, DoubleProperty top, DoubleProperty width, DoubleProperty height)
        {
            if (left == null || top == null || width == null || height == null) return;
            BindProperty(left);
            BindProperty(top);
            BindProperty(width);
            BindProperty(height);
            BindProperty(penThickness);
            AddDrawingAction(new Actions.DrawRectangleAction(fillColor, fillOpacity, penColor, penOpacity, penThickness, new Rect(left.Value, top.Value, width.Value, height.Value)));
        }
        
        /// <summary>
        /// Any call throws NotImplementedException.
        /// </summary>
        public void DrawObject<TObject>(TObject obj)
        {
            throw new NotImplementedException("IDrawingSurface.DrawObject<TObject> method is not implemented for GDI platform.");
        }

        public void OverlayText(string text, int lineNumber, int offset, ColorProperty textColor, bool bold)
        {
            BindProperty(textColor);
            AddDrawingAction(new Actions.OverlayTextAction(text, textColor, lineNumber, offset, bold));
        }

        /// <summary>
        /// Measuring goes through PlatformEngine with this surface as the context. The overloads
        /// supply Regular style and display format off when they are not given.
        /// </summary>
        public Size MeasureString(string text, string fontName, double fontSize)
        {
            return PlatformEngine.MeasureString(this, text, fontName, fontSize, FontStyle.Regular, false);
        }

        public Size MeasureString(string text, string fontName, double fontSize, FontStyle fontStyle)
        {
            return PlatformEngine.MeasureString(this, text, fontName, fontSize, fontStyle, false);
        }
        public Size MeasureString(string text, string fontName, double fontSize, bool useDisplayFormat)
        {
            return PlatformEngine.MeasureString(this, text, fontName, fontSize, FontStyle.Regular, useDisplayFormat);
        }
        public Size MeasureString(string text, string fontName, double fontSize, FontStyle fontStyle, bool useDisplayFormat)
        {
            return PlatformEngine.MeasureString(this, text, fontName, fontSize, fontStyle, useDisplayFormat);
        }


        public void Clip(Rect region)
        {
        }
    }
}
