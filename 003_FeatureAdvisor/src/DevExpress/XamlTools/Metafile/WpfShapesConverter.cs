/*
 * Turns metafile drawing records (arcs, ellipses, lines, Béziers, polylines, polygons, rectangles,
 * pixels, images and text) into WPF shapes on a Canvas hosted in a Viewbox. Each drawing method
 * converts its logical coordinates through the passed Context. In path mode it adds a segment or
 * figure to the context's path; otherwise it builds a Shape and hands it to AddElementToCanvas,
 * which appends it to the current canvas. Clipping swaps the current canvas for a new clipped
 * Canvas, and EndClipping later moves that canvas, or only its children, into the root.
 * CreateRootViewbox must run before any drawing or clipping call, and SetRootCanvasSize finishes
 * the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using static DevExpress.XamlTools.Common.GdiWrapper;
using GdiWrapper = DevExpress.XamlTools.Common.GdiWrapper;
using POINT = DevExpress.XamlTools.Common.GdiWrapper.POINT;
using POINTL = DevExpress.XamlTools.Common.GdiWrapper.POINTL;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using Matrix = System.Windows.Media.Matrix;
using Canvas = System.Windows.Controls.Canvas;
using DevExpress.XamlTools.Common;

namespace DevExpress.XamlTools.Metafile {
    /// <summary>
    /// An instance keeps the root canvas, the current target canvas and the clipping state between
    /// calls, so one instance serves one conversion in call order.
    /// </summary>
    class WpfShapesConverter {
        // The GDI brush style of a brush that paints nothing.
        public const int BS_NULL = 1;
        /// <summary>
        /// Created by CreateRootViewbox; EndClipping adds clipped canvases or their children here.
        /// </summary>
        Canvas _rootCanvas;
        Viewbox _rootViewbox;
        /// <summary>
        /// Every element added through AddElementToCanvas goes here. It is the root canvas outside
        /// clipping and a separate clipped canvas inside it.
        /// </summary>
        Canvas _currentCanvas;
        /// <summary>
        /// StartClippingRect compares a new device clip rectangle with this value to skip
        /// re-clipping to an identical area.
        /// </summary>
        readonly Rect _currentClippingRect;
        /// <summary>
        /// Fed by AddElementToCanvas only while CombineGradientPolygons is set.
        /// </summary>
        readonly SimplifyGradientPolygonHelper _simplifyGradientPolygonHelper;
        /// <summary>
        /// True from StartClipping or StartClippingRect until EndClipping resets it.
        /// </summary>
        bool _isInClipping;
        public bool CombineGradientPolygons { get; set; }
        /// <summary>
        /// Stays null until the first Image call creates the list; every image element drawn
        /// afterwards is appended.
        /// </summary>
        public List<Image> CreatedImages { get; private set; }
        public bool DisableTextScaling { get; set; }
        public bool IsInClipping { get { return _isInClipping; } }
        /// <summary>
        /// Used by Text as a tolerance around a width ratio of 1.0. With 0.1, a ratio of 1.05
        /// leaves the text unscaled, while 1.2 or 0.85 adds an X scale.
        /// </summary>
        public double LimitToScaleCustomTextWidth { get; set; }
        public Rect MetafileBounds { get; set; }
        public bool ProcessCharacterSpacing { get; set; }
        public Viewbox RootViewbox { get { return _rootViewbox; } }
        public WpfShapesConverter() {
            CreatedImages = null;
            _isInClipping = false;
            _simplifyGradientPolygonHelper = new SimplifyGradientPolygonHelper();
        }
        /// <summary>
        /// While gradient combining is on, each polygon or rectangle is shown to the helper, and
        /// any other element resets the helper's last polygon, breaking a run of polygon-like
        /// shapes. The current canvas must already exist, so CreateRootViewbox has to run first.
        /// </summary>
        public void AddElementToCanvas(UIElement elementToAdd) {
            if(CombineGradientPolygons) {
                if(IsPolygon(elementToAdd)) _simplifyGradientPolygonHelper.CheckIfGradientShape((Shape)elementToAdd);
                else _simplifyGradientPolygonHelper.ResetLastPolygon();
            }
            _currentCanvas.Children.Add(elementToAdd);
        }
        /// <summary>
        /// The centre and radii come from the device rectangle, and the angles of both endpoints
        /// come from Atan2 around that centre. The arc always sweeps counterclockwise from the
        /// start point to the end point.
        /// </summary>
        public void ArcOrPieOrChord(Rect rect, POINTL startPoint, POINTL endPoint, bool isPie, bool isChord, Context currentContext) {
            Rect deviceRect = currentContext.RectangleToDevice(rect);
            Point startPointDev = currentContext.PointToDevice(new Point(startPoint.x, startPoint.y));
            Point endPointDev = currentContext.PointToDevice(new Point(endPoint.x, endPoint.y));
            var width = deviceRect.Width / 2.0;
            var height = deviceRect.Height / 2.0;
            var midX = deviceRect.X + width;
            var midY = deviceRect.Y + height;
            var startRad = Math.Atan2(startPointDev.Y - midY, startPointDev.X - midX);
            var endRad = Math.Atan2(endPointDev.Y - midY, endPointDev.X - midX);
            // Adding 2π when the start angle is smaller keeps the start angle above the end, so
            // the difference measures the sweep. For rect (0,0,100,100), start (50,0) and end
            // (100,50), the start angle is -π/2 and the end is 0. The start becomes 3π/2, giving a
            // sweep of 3π/2.
            if(startRad < endRad)
                startRad += 2.0 * Math.PI;
            var arc = new ArcSegment();
            arc.Size = new Size(width, height);
            arc.Point = endPointDev;
            arc.SweepDirection = SweepDirection.Counterclockwise;
            // A sweep of π or more needs the large-arc flag, or WPF would draw the shorter arc
            // between the same points. In the example above, 3π/2 takes the large arc, while start
            // (100,50) to end (50,0) gives π/2 and a small arc.
            if(Math.Abs(startRad - endRad) >= Math.PI)
                arc.IsLargeArc = true;
            var path = new PathFigure { StartPoint = startPointDev };
            path.Segments.Add(arc);
            // A pie adds lines to the centre and back to the start. A chord adds one straight line
            // back to the start. Either way the figure closes through segments instead of
            // IsClosed.
            if (isPie) {
                path.Segments.Add(new LineSegment(new Point(midX, midY), true));
                path.Segments.Add(new LineSegment(startPointDev, true));
            } else if(isChord)
                path.Segments.Add(new LineSegment(startPointDev, true));
            // In path mode the figure only joins the context's path and is drawn later by
            // DrawCurrentPath or used by StartClipping.
            if (currentContext.IsInPathMode) {
                currentContext.PathFigures.Add(path);
                return;
            }
            // A plain arc is stroked only; pies and chords are also filled with the current brush.
            bool applyFill = isPie || isChord;
            Path drawnArc = CreateNewPath(path, applyFill, true, currentContext);
            AddElementToCanvas(drawnArc);
        }
        /// <summary>
        /// Replaces any previous root canvas, opens its initialization and sizes it from
        /// MetafileBounds. The Viewbox gets no child until SetRootCanvasSize closes the
        /// initialization and attaches the canvas.
        /// </summary>
        public Viewbox CreateRootViewbox() {
            _rootCanvas = new Canvas();
            _rootCanvas.BeginInit();
            _rootCanvas.Width = MetafileBounds.Width;
            _rootCanvas.Height = MetafileBounds.Height;
            _currentCanvas = _rootCanvas;
            _rootViewbox = new Viewbox();
            return _rootViewbox;
        }
        /// <summary>
        /// All figures collected in the context become one Path, filled and stroked as the flags
        /// ask.
        /// </summary>
        public void DrawCurrentPath(bool applyFill, bool applyStroke, Context currentContext) {
            Path drawnPath = CreateNewPath(currentContext.PathFigures, applyFill, applyStroke, currentContext);
            AddElementToCanvas(drawnPath);
        }
        public void Ellipse(Rect rectangle, Context currentContext) {
            var drawnEllipse = new Ellipse();
            // For pens wider than 1, the logical rectangle grows by half the pen width on each
            // side before conversion. Rect (10,10,20,20) with pen width 4 becomes (8,8,24,24).
            if(currentContext.CurrentPen != null && currentContext.CurrentPen.Width > 1.0) {
                rectangle.X = rectangle.X - (currentContext.CurrentPen.Width / 2.0);
                rectangle.Y = rectangle.Y - (currentContext.CurrentPen.Width / 2.0);
                rectangle.Width = rectangle.Width + currentContext.CurrentPen.Width;
                rectangle.Height = rectangle.Height + currentContext.CurrentPen.Width;
            }
            Rect rectDev = currentContext.RectangleToDevice(rectangle);
            Canvas.SetLeft(drawnEllipse, rectDev.Left);
            Canvas.SetTop(drawnEllipse, rectDev.Top);
            drawnEllipse.Width = rectDev.Width;
            drawnEllipse.Height = rectDev.Height;
            if(currentContext.CurrentBrush != null)
                drawnEllipse.Fill = currentContext.CurrentBrush.GetWpfBrush();
            SetStrokeFromPen(drawnEllipse, currentContext.CurrentPen, currentContext);
            AddElementToCanvas(drawnEllipse);
        }
        /// <summary>
        /// A clipped canvas is placed only if it has children and no parent yet. A canvas reused by
        /// StartClippingRect is already in the root and is skipped. The current canvas always
        /// returns to the root afterwards.
        /// </summary>
        public void EndClipping() {
            ResetLastPolygon();
            if(_currentCanvas.Children.Count > 0 && _currentCanvas.Parent == null) {
                bool addCanvasToRoot;
                // Only rectangle clips are tested. Any other clip geometry keeps the clipped
                // canvas as it is.
                RectangleGeometry clipGeometry = _currentCanvas.Clip as RectangleGeometry;
                if(clipGeometry != null) {
                    Rect clipRect = clipGeometry.Rect;
                    // Children are measured with unlimited space so DesiredSize gives their
                    // natural size for the containment test.
                    Size rectMaxSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
                    addCanvasToRoot = false;
                    foreach(UIElement element in _currentCanvas.Children) {
                        element.Measure(rectMaxSize);
                        double left = Canvas.GetLeft(element);
                        double top = Canvas.GetTop(element);
                        // An unset Canvas.Left or Canvas.Top reads as NaN, and the element then
                        // sits at 0 on that axis.
                        if(double.IsNaN(left))
                            left = 0;
                        if(double.IsNaN(top))
                            top = 0;
                        Rect elementBounds = new Rect(left, top, element.DesiredSize.Width, element.DesiredSize.Height);
                        // A single child that reaches outside the clip is enough to keep the
                        // clipped canvas. If every child fits, the clip changes nothing and is
                        // dropped.
                        if(!clipRect.Contains(elementBounds)) {
                            addCanvasToRoot = true;
                            break;
                        }
                    }
                } else
                    addCanvasToRoot = true;
                // When the clip matters, the whole clipped canvas joins the root. Otherwise its
                // children are moved to the root one by one.
                if(addCanvasToRoot)
                    _rootCanvas.Children.Add(_currentCanvas);
                else {
                    // The children are copied first because removing from the collection while
                    // iterating it would break the loop. Each element must leave this canvas
                    // before the root can take it as a child.
                    List<UIElement> childrensToProcess = new List<UIElement>();
                    foreach(UIElement element in _currentCanvas.Children)
                        childrensToProcess.Add(element);
                    foreach(UIElement element in childrensToProcess) {
                        _currentCanvas.Children.Remove(element);
                        _rootCanvas.Children.Add(element);
                    }
                }
            }
            _currentCanvas = _rootCanvas;
            _isInClipping = false;
        }
        /// <summary>
        /// The alpha channel is kept along with the colour channels.
        /// </summary>
        public static Color FromGdiColor(System.Drawing.Color gdiColor) {
            return System.Windows.Media.Color.FromArgb(gdiColor.A, gdiColor.R, gdiColor.G, gdiColor.B);
        }
        /// <summary>
        /// ColorTranslator.FromWin32 reads red from the low byte, then green, then blue, and yields
        /// an opaque colour.
        /// </summary>
        public static Color FromWin32Color(int win32Color) {
            System.Drawing.Color gdiColor = System.Drawing.ColorTranslator.FromWin32(win32Color);
            return System.Windows.Media.Color.FromArgb(gdiColor.A, gdiColor.R, gdiColor.G, gdiColor.B);
        }
        /// <summary>
        /// Looks only at the current canvas, so inside a clip it returns the clipped canvas's last
        /// child. It returns null when there is no canvas or no child.
        /// </summary>
        public UIElement GetLastAddedElement() {
            if(_currentCanvas == null || _currentCanvas.Children.Count == 0)
                return null;
            return _currentCanvas.Children[_currentCanvas.Children.Count - 1];
        }
        /// <summary>
        /// A null source or a zero width or height draws nothing and records nothing.
        /// </summary>
        public void Image(string imageName, BitmapSource bitmapSource, double x, double y, int width, int height, Context currentContext) {
            if(bitmapSource == null || width == 0 || height == 0)
                return;
            bool flipHorizontally;
            bool flipVertically;
            Image image = new Image();
            image.Source = bitmapSource;
            if(!string.IsNullOrEmpty(imageName))
                image.Name = imageName;
            // A negative width or height selects a mirror transform on that axis. The scale works
            // around the element's RenderTransformOrigin, which is left unchanged here.
            flipHorizontally = width < 0;
            flipVertically = height < 0;
            Rect rectLogical = Utils.GetSafeRect(x, y, width, height, false);
            Rect rectDev = currentContext.RectangleToDevice(rectLogical);
            if(flipHorizontally & flipVertically)
                image.RenderTransform = new ScaleTransform(-1, -1);
            else if(flipHorizontally)
                image.RenderTransform = new ScaleTransform(-1, 1);
            else if(flipVertically)
                image.RenderTransform = new ScaleTransform(1, -1);
            image.Width = rectDev.Width;
            image.Height = rectDev.Height;
            Canvas.SetLeft(image, rectDev.X);
            Canvas.SetTop(image, rectDev.Y);
            AddElementToCanvas(image);
            // The list is created on demand, so callers must allow for it being null when no image
            // was drawn.
            if(CreatedImages == null)
                CreatedImages = new List<Image>();
            CreatedImages.Add(image);
        }
        /// <summary>
        /// The context's CurrentPoint holds logical units and is converted each time it is used as
        /// a start point.
        /// </summary>
        public void LineTo(POINT endPoint, Context currentContext) {
            Point lineEnd = currentContext.PointToDevice(new Point(endPoint.x, endPoint.y));
            // In path mode the line becomes a segment of the current figure. If no figure is open,
            // one starts at the current point.
            if(currentContext.IsInPathMode) {
                if(currentContext.CurrentPathFigure == null)
                    currentContext.StartNewPathFigure(currentContext.PointToDevice(currentContext.CurrentPoint));
                LineSegment segment = new LineSegment();
                segment.Point = lineEnd;
                currentContext.CurrentPathFigure.Segments.Add(segment);
            } else {
                // Outside path mode, a separate Line shape runs from the current point to the end
                // point, stroked with the current pen.
                Point PointStart = currentContext.PointToDevice(new Point(currentContext.CurrentPoint.X, currentContext.CurrentPoint.Y));
                Line drawnLine = new Line();
                drawnLine.X1 = PointStart.X;
                drawnLine.Y1 = PointStart.Y;
                drawnLine.X2 = lineEnd.X;
                drawnLine.Y2 = lineEnd.Y;
                SetStrokeFromPen(drawnLine, currentContext.CurrentPen, currentContext);
                AddElementToCanvas(drawnLine);
            }
        }
        /// <summary>
        /// In path mode a new figure starts at the converted point and CurrentPoint is not changed.
        /// Otherwise only the logical point is stored.
        /// </summary>
        public void MoveTo(int x, int y, Context currentContext) {
            Point newPoint = new Point(x, y);
            if(currentContext.IsInPathMode)
                currentContext.StartNewPathFigure(currentContext.PointToDevice(newPoint));
            else
                currentContext.CurrentPoint = newPoint;
        }
        /// <summary>
        /// Draws the pixel as a filled ellipse the size of the minimum stroke thickness, with no
        /// stroke.
        /// </summary>
        public void Pixel(EMRSETPIXELV pixelData, Context currentContext) {
            Rect rect;
            Point pointPixelDev = new Point(pixelData.ptlPixel.X, pixelData.ptlPixel.Y);
            pointPixelDev = currentContext.PointToDevice(pointPixelDev);
            double minStrokeThickness = currentContext.MinStrokeThickness;
            // With zero thickness, the rectangle is empty and sits at the point itself. Otherwise
            // it is centred on the point: thickness 2 at device (10,10) gives (9,9,2,2).
            if(minStrokeThickness == 0.0)
                rect = new Rect(pointPixelDev.X, pointPixelDev.Y, currentContext.MinStrokeThickness, currentContext.MinStrokeThickness);
            else {
                double rectSize = minStrokeThickness / 2.0;
                rect = new Rect(pointPixelDev.X - rectSize, pointPixelDev.Y - rectSize, minStrokeThickness, minStrokeThickness);
            }
            Ellipse drawnEllipse = new Ellipse();
            Canvas.SetLeft(drawnEllipse, rect.Left);
            Canvas.SetTop(drawnEllipse, rect.Top);
            drawnEllipse.Width = rect.Width;
            drawnEllipse.Height = rect.Height;
            // The record's colour is a Win32 colour value and is converted to an opaque WPF
            // colour.
            drawnEllipse.Fill = new SolidColorBrush(WpfShapesConverter.FromWin32Color(pixelData.crColor));
            AddElementToCanvas(drawnEllipse);
        }
        /// <summary>
        /// The first record point serves as the start, and the current point stays unchanged.
        /// </summary>
        public void PolyBezier16(EMRPOLYLINE16 polygon, Context currentContext) {
            PolyBezier16(polygon, default(Point), currentContext, false, false);
        }
        /// <summary>
        /// After the start point, the points are grouped in threes as control point 1, control
        /// point 2 and end point of each BezierSegment. Without useStartPoint, 7 points give start
        /// 0, then segments from points 1–3 and 4–6. With useStartPoint, every point is a control
        /// point and 6 points give segments from points 0–2 and 3–5.
        /// </summary>
        public void PolyBezier16(EMRPOLYLINE16 polygon, Point startPoint, Context currentContext, bool useStartPoint, bool updateCurrentPoint) {
            int bezierSegmentIndex = 0;
            int count = Convert.ToInt32(polygon.cpts);
            double XPoint = 0;
            double YPoint = 0;
            PathFigure drawnFigure = new PathFigure();
            BezierSegment bezier = null;
            for(int i = 0; i < count; i++) {
                XPoint = polygon.apts[i].x;
                YPoint = polygon.apts[i].y;
                Point point = currentContext.PointToDevice(new Point(XPoint, YPoint));
                // Without a given start, the first converted point starts the figure and is not
                // part of any segment.
                if(i == 0 && !useStartPoint)
                    startPoint = point;
                else {
                    // Index 0 opens a new segment, and the same object then receives Point2 and
                    // Point3 over the next two points.
                    if(bezierSegmentIndex == 0) {
                        bezier = new BezierSegment();
                        // For a "To" call in path mode, segments go straight into the context's
                        // current figure, continuing the open path. An empty path starts a figure
                        // at the current point.
                        if(currentContext.IsInPathMode & useStartPoint) {
                            if(currentContext.CurrentPathFigure == null)
                                currentContext.StartNewPathFigure(currentContext.PointToDevice(currentContext.CurrentPoint));
                            currentContext.CurrentPathFigure.Segments.Add(bezier);
                        } else
                            drawnFigure.Segments.Add(bezier);
                        bezier.Point1 = point;
                    } else if(bezierSegmentIndex == 1) {
                        bezier.Point2 = point;
                    } else if(bezierSegmentIndex == 2) {
                        bezier.Point3 = point;
                    }
                    bezierSegmentIndex++;
                    // After three points the index wraps to 0, so the next point opens a new
                    // segment.
                    if(bezierSegmentIndex >= 3)
                        bezierSegmentIndex = 0;
                }
            }
            // A supplied start point arrives in logical units and is converted here. Otherwise it
            // was already converted in the loop.
            if(useStartPoint)
                startPoint = currentContext.PointToDevice(new Point(startPoint.X, startPoint.Y));
            // In path mode with a supplied start, the segments are already in the current figure,
            // so nothing more is added. Without a start, the local figure joins the path as a new
            // figure.
            if(currentContext.IsInPathMode) {
                if(!useStartPoint) {
                    drawnFigure.StartPoint = startPoint;
                    currentContext.PathFigures.Add(drawnFigure);
                }
            } else {
                // Outside path mode the figure is drawn as a stroked, unfilled Path.
                drawnFigure.StartPoint = startPoint;
                Path drawnPath = CreateNewPath(drawnFigure, false, true, currentContext);
                AddElementToCanvas(drawnPath);
            }
            // XPoint and YPoint still hold the last point in logical units, so the current point
            // moves to the final Bézier end point.
            if(updateCurrentPoint && count > 0)
                currentContext.MoveTo(XPoint, YPoint);
        }
        /// <summary>
        /// Starts at the current point and moves it to the last end point afterwards.
        /// </summary>
        public void PolyBezierTo16(EMRPOLYLINE16 polygon, Context currentContext) {
            PolyBezier16(polygon, currentContext.CurrentPoint, currentContext, true, true);
        }
        public static void PolyDraw16(EMRPOLYDRAW16 polydraw, Context currentContext) {
        }
        /// <summary>
        /// An empty record returns at once, so every later index into the point list has at least
        /// one point.
        /// </summary>
        public void PolyLine16(EMRPOLYLINE16 polygon, Context currentContext, bool isFilled, bool isPolygon, bool startNewPath) {
            int count = Convert.ToInt32(polygon.cpts);
            if(count == 0)
                return;
            PointCollection pointCollection = new PointCollection(count);
            for(int i = 0; i < count; i++) {
                int x = polygon.apts[i].x;
                int y = polygon.apts[i].y;
                Point point = currentContext.PointToDevice(new Point(x, y));
                pointCollection.Add(point);
            }
            // In path mode the points become one PolyLineSegment. A polygon repeats its first
            // point at the end to close the shape.
            if(currentContext.IsInPathMode) {
                if(isPolygon)
                    pointCollection.Add(pointCollection[0]);
                PolyLineSegment polyline = new PolyLineSegment() { Points = pointCollection };
                // With no open figure, a path is begun and a figure starts at the first point.
                // With an open figure, a new one starts only when startNewPath is set; otherwise
                // the points continue the current figure.
                if(currentContext.CurrentPathFigure == null) {
                    if(currentContext.CurrentPathFigure == null)
                        currentContext.BeginPath();
                    currentContext.StartNewPathFigure(pointCollection[0]);
                } else {
                    if(startNewPath)
                        currentContext.StartNewPathFigure(pointCollection[0]);
                }
                currentContext.CurrentPathFigure.Segments.Add(polyline);
                return;
            }
            Shape drawnShapePoly;
            // Polygon closes itself, so a last point equal to the first is removed. Fill modes
            // other than Alternate and Winding keep the Polygon's default fill rule.
            if(isPolygon) {
                Polygon polygonDrawn = new Polygon();
                polygonDrawn.BeginInit();
                if(pointCollection[0] == pointCollection[pointCollection.Count - 1])
                    pointCollection.RemoveAt(pointCollection.Count - 1);
                polygonDrawn.Points = pointCollection;
                // Alternate fill matches even-odd. Winding matches nonzero.
                if(currentContext.PolyFillMode == PolyFillMode.Alternate)
                    polygonDrawn.FillRule = FillRule.EvenOdd;
                else if(currentContext.PolyFillMode == PolyFillMode.Winding)
                    polygonDrawn.FillRule = FillRule.Nonzero;
                drawnShapePoly = polygonDrawn;
            } else if(pointCollection.Count == 2) {
                // Exactly two points become a Line; three or more points become a Polyline.
                System.Windows.Shapes.Line polylineDrawn = new Line();
                polylineDrawn.BeginInit();
                polylineDrawn.X1 = pointCollection[0].X;
                polylineDrawn.Y1 = pointCollection[0].Y;
                polylineDrawn.X2 = pointCollection[1].X;
                polylineDrawn.Y2 = pointCollection[1].Y;
                drawnShapePoly = polylineDrawn;
            } else {
                System.Windows.Shapes.Polyline polylineDrawn = new Polyline();
                polylineDrawn.BeginInit();
                polylineDrawn.Points = pointCollection;
                drawnShapePoly = polylineDrawn;
            }
            // Fill is applied only when the caller asks for it and a brush is selected. A stroke
            // is always set.
            if(isFilled && currentContext.CurrentBrush != null)
                drawnShapePoly.Fill = currentContext.CurrentBrush.GetWpfBrush();
            SetStrokeFromPen(drawnShapePoly, currentContext.CurrentPen, currentContext);
            // EndInit closes the BeginInit called on whichever shape was created above.
            drawnShapePoly.EndInit();
            AddElementToCanvas(drawnShapePoly);
        }
        /// <summary>
        /// aPolyCounts gives each polygon's point count, and apts holds all points in one run.
        /// Counts [3,4] read points 0–2 for the first figure and 3–6 for the second.
        /// </summary>
        public void PolyPolygon16(EMRPOLYPOLYLINE16 polypolygon, bool closePaths, Context currentContext) {
            PointCollection pointCollection;
            PolyLineSegment polyline;
            PathFigureCollection figures;
            if(currentContext.IsInPathMode) {
                figures = currentContext.PathFigures;
            } else {
                figures = new PathFigureCollection();
            }
            // This index runs across all polygons and is never reset between figures.
            int totalXYIndex = 0;
            PathFigure figure;
            for(int polyIndex = 0; polyIndex < polypolygon.nPolys; polyIndex++) {
                figure = new PathFigure();
                int pointsInPolygon = Convert.ToInt32(polypolygon.aPolyCounts[polyIndex]);
                pointCollection = new PointCollection();
                for(int pointIndex = 0; pointIndex < pointsInPolygon; pointIndex++) {
                    int x = polypolygon.apts[totalXYIndex].x;
                    int y = polypolygon.apts[totalXYIndex].y;
                    Point pointFigure = currentContext.PointToDevice(new Point(x, y));
                    // The first point of each polygon is the figure start, and the remaining
                    // points go into the segment.
                    if(pointIndex == 0) {
                        figure.StartPoint = pointFigure;
                    } else {
                        pointCollection.Add(pointFigure);
                    }
                    totalXYIndex++;
                }
                // closePaths closes each figure through IsClosed, without repeating its start
                // point.
                if(closePaths)
                    figure.IsClosed = true;
                polyline = new PolyLineSegment();
                polyline.Points = pointCollection;
                figure.Segments.Add(polyline);
                figures.Add(figure);
            }
            // Outside path mode all figures are drawn together as one filled and stroked Path, so
            // the fill rule applies across polygons.
            if(!currentContext.IsInPathMode) {
                Path drawnPath = CreateNewPath(figures, true, true, currentContext);
                AddElementToCanvas(drawnPath);
            }
        }
        public void Rectangle(Rect rectangle, int cornerX, int cornerY, Context currentContext) {
            // An empty, zero-width or zero-height rectangle draws nothing.
            if(rectangle.IsEmpty || rectangle.Width == 0 || rectangle.Height == 0)
                return;
            System.Windows.Shapes.Rectangle rectangleDrawn = new System.Windows.Shapes.Rectangle();
            // Corner sizes are ellipse dimensions, so they are halved to radii. A corner of 20
            // that converts to 20 device units gives a radius of 10.
            if(cornerX != 0)
                rectangleDrawn.RadiusX = currentContext.ValueToDevice(cornerX) / 2;
            if(cornerY != 0)
                rectangleDrawn.RadiusY = currentContext.ValueToDevice(cornerY) / 2;
            Rect rectDev;
            rectDev = currentContext.RectangleToDevice(rectangle);
            Canvas.SetLeft(rectangleDrawn, rectDev.Left);
            Canvas.SetTop(rectangleDrawn, rectDev.Top);
            rectangleDrawn.Width = rectDev.Width;
            rectangleDrawn.Height = rectDev.Height;
            if(currentContext.CurrentBrush != null)
                rectangleDrawn.Fill = currentContext.CurrentBrush.GetWpfBrush();
            SetStrokeFromPen(rectangleDrawn, currentContext.CurrentPen, currentContext);
            AddElementToCanvas(rectangleDrawn);
        }
        public void ResetLastPolygon() {
            if(CombineGradientPolygons)
                _simplifyGradientPolygonHelper.ResetLastPolygon();
        }
        public void SetRootCanvasSize(Size rootSize) {
            // Overrides the MetafileBounds size set in CreateRootViewbox. It then closes the
            // initialization opened there, so it must run after CreateRootViewbox and after
            // drawing.
            _rootCanvas.Width = rootSize.Width;
            _rootCanvas.Height = rootSize.Height;
            // The Viewbox receives the canvas only now, and Uniform stretch keeps its aspect
            // ratio.
            _rootCanvas.EndInit();
            _rootViewbox.Child = _rootCanvas;
            _rootViewbox.Stretch = System.Windows.Media.Stretch.Uniform;
        }
        public static void SetStrokeFromPen(Shape shapeToSetStroke, Pen metafilePen, Context currentContext) {
            // A missing pen or a pen marked IsNull still gives a black stroke at the minimum
            // thickness.
            if(metafilePen == null || metafilePen.IsNull) {
                shapeToSetStroke.Stroke = Brushes.Black;
                shapeToSetStroke.StrokeThickness = currentContext.MinStrokeThickness;
                return;
            }
            // A pen with the Null style removes the stroke entirely.
            if(metafilePen.Style == GdiWrapper.PenStyle.Null) {
                shapeToSetStroke.Stroke = null;
                return;
            }
            bool isCircleOrRectangle;
            if(shapeToSetStroke is Ellipse || shapeToSetStroke is System.Windows.Shapes.Rectangle)
                isCircleOrRectangle = true;
            else
                isCircleOrRectangle = false;
            // For non-miter joins on shapes other than ellipses and rectangles, zero-width pens
            // get miter limit 1 and other pens get 4.
            if(!isCircleOrRectangle && metafilePen.LineJoin != PenLineJoin.Miter) {
                if(metafilePen.Width == 0)
                    shapeToSetStroke.StrokeMiterLimit = 1;
                else
                    shapeToSetStroke.StrokeMiterLimit = 4;
            }
            double thickness;
            // A device-width pen is used as is. A zero logical width means the minimum thickness.
            // Any other width is converted to device units.
            if(metafilePen.IsDeviceWidth)
                thickness = metafilePen.Width;
            else {
                if(metafilePen.Width == 0)
                    thickness = currentContext.MinStrokeThickness;
                else
                    thickness = currentContext.ValueToDevice(metafilePen.Width);
            }
            // Thinner strokes are raised to the minimum. A converted width of 0.3 with a minimum
            // of 1 becomes 1.
            if(thickness < currentContext.MinStrokeThickness)
                thickness = currentContext.MinStrokeThickness;
            Color penColor = metafilePen.PenColor;
            // Any colour with zero red, green and blue uses the shared black brush, whatever its
            // alpha.
            if(penColor.R == 0 && penColor.G == 0 && penColor.B == 0)
                shapeToSetStroke.Stroke = Brushes.Black;
            else
                shapeToSetStroke.Stroke = new SolidColorBrush(penColor);
            shapeToSetStroke.StrokeThickness = thickness;
            // Ellipses and rectangles keep WPF's default caps and joins. Other shapes take the
            // pen's end cap on both ends, unless it is flat, and its join unless it is miter.
            if(!isCircleOrRectangle) {
                if(metafilePen.EndCap != System.Windows.Media.PenLineCap.Flat) {
                    shapeToSetStroke.StrokeStartLineCap = metafilePen.EndCap;
                    shapeToSetStroke.StrokeEndLineCap = metafilePen.EndCap;
                }
                if(metafilePen.LineJoin != PenLineJoin.Miter)
                    shapeToSetStroke.StrokeLineJoin = metafilePen.LineJoin;
            }
            // Dashes apply only to non-solid, non-inside-frame pens with at least one dash. The
            // dash cap follows the pen's end cap.
            if(metafilePen.Style != GdiWrapper.PenStyle.Solid && metafilePen.Style != GdiWrapper.PenStyle.InsideFrame && metafilePen.Dash.Dashes.Count > 0) {
                shapeToSetStroke.StrokeDashArray = metafilePen.Dash.Dashes;
                shapeToSetStroke.StrokeDashOffset = metafilePen.Dash.Offset;
                shapeToSetStroke.StrokeDashCap = metafilePen.EndCap;
            }
        }
        public void StartClipping(Context currentContext) {
            // Without collected path figures, the clip is ignored and the current canvas stays
            // unchanged.
            if(currentContext.PathFigures == null)
                return;
            // Clips do not nest: an active clip is ended and placed before the new one starts.
            if(_isInClipping)
                EndClipping();
            // The new canvas is not in the tree until EndClipping places it.
            _currentCanvas = new Canvas();
            _currentCanvas.Clip = CreateOptimalGeometry(currentContext.PathFigures);
            _isInClipping = true;
        }
        public void StartClippingRect(Context currentContext, Rect clipRect, bool isInLogicalUnit) {
            Rect deviceRect;
            // A logical rectangle is converted to device units. A device rectangle is used
            // directly.
            if(isInLogicalUnit)
                deviceRect = currentContext.RectangleToDevice(clipRect);
            else
                deviceRect = clipRect;
            // An identical clip while clipping is already active changes nothing.
            if(_isInClipping && _currentClippingRect.X == deviceRect.X && _currentClippingRect.Y == deviceRect.Y && _currentClippingRect.Width == deviceRect.Width && _currentClippingRect.Height == deviceRect.Height)
                return;
            if(_isInClipping)
                EndClipping();
            // If the root's last child is a canvas with exactly the same rectangle clip, it
            // becomes the current canvas again. Successive draws under one clip then share a
            // canvas, and because it already has a parent, EndClipping does not add it twice.
            if(_rootCanvas.Children.Count > 0) {
                Canvas lastChildRoot = _rootCanvas.Children[_rootCanvas.Children.Count - 1] as Canvas;
                if(lastChildRoot != null && lastChildRoot.Clip != null && lastChildRoot.Clip is RectangleGeometry) {
                    RectangleGeometry rectGeo = (RectangleGeometry)lastChildRoot.Clip;
                    if(rectGeo.Rect.X == deviceRect.X && rectGeo.Rect.Y == deviceRect.Y && rectGeo.Rect.Width == deviceRect.Width && rectGeo.Rect.Height == deviceRect.Height) {
                        _currentCanvas = lastChildRoot;
                        _isInClipping = true;
                        return;
                    }
                }
            }
            // Otherwise a fresh canvas clipped to the device rectangle becomes the target.
            var clippingGeometry = new RectangleGeometry();
            clippingGeometry.Rect = deviceRect;
            Canvas newCanvas = new Canvas();
            newCanvas.Clip = clippingGeometry;
            _currentCanvas = newCanvas;
            _isInClipping = true;
        }
        public void Text(EMREXTTEXTOUTA record, Context currentContext, string text, Rect bounds, bool removeEmptyTextBlocks, int[] charSpacing) {
            double x;
            double y;
            RotateTransform rotateTransf = null;
            MatrixTransform matrixTransform = null;
            // Only the linear part of the world transform is kept, with zero translation. It is
            // used only when it differs from the identity.
            if(currentContext.WorldTransform.eM11 != 1.0 || currentContext.WorldTransform.eM12 != 0.0 || currentContext.WorldTransform.eM21 != 0.0 || currentContext.WorldTransform.eM22 != 1.0) {
                matrixTransform = new MatrixTransform(currentContext.WorldTransform.eM11, currentContext.WorldTransform.eM12, currentContext.WorldTransform.eM21, currentContext.WorldTransform.eM22, 0.0, 0.0);
            }
            TextBlock textBlockDrawn = new System.Windows.Controls.TextBlock();
            // Without a current font, the TextBlock keeps its default font, size and foreground.
            if(currentContext.CurrentFont != null) {
                if(currentContext.CurrentFont.RotationAngle != 0.0) {
                    rotateTransf = new RotateTransform();
                    rotateTransf.Angle = currentContext.CurrentFont.RotationAngle;
                }
                var drawnFontFamily = new System.Windows.Media.FontFamily(currentContext.CurrentFont.FontFamily);
                if(drawnFontFamily != null)
                    textBlockDrawn.FontFamily = drawnFontFamily;
                // Weights 0 and 400 leave the default weight. Other values go through the OpenType
                // weight scale.
                double fontSize = Font.GetFontSize(currentContext.CurrentFont.FontSize);
                if(currentContext.CurrentFont.FontWeight != 400 && currentContext.CurrentFont.FontWeight != 0)
                    textBlockDrawn.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(currentContext.CurrentFont.FontWeight);
                if(currentContext.CurrentFont.FontItalic)
                    textBlockDrawn.FontStyle = System.Windows.FontStyles.Italic;
                if(currentContext.CurrentFont.FontUnderline)
                    textBlockDrawn.TextDecorations = System.Windows.TextDecorations.Underline;
                // The size is scaled vertically, negative results are made positive and very small
                // results are raised to 0.004. A size of -12 becomes 12.
                fontSize = currentContext.AdjustScaleY(fontSize);
                if(fontSize < 0.0)
                    fontSize = -fontSize;
                if(fontSize < 0.004)
                    fontSize = 0.004;
                textBlockDrawn.FontSize = fontSize;
                textBlockDrawn.Foreground = new SolidColorBrush(currentContext.TextColor);
            }
            textBlockDrawn.Text = text;
            bool isBounds = false;
            Point point = currentContext.CurrentPoint;
            // A zero reference point with bounds at (-1,-1) means the text starts at the context's
            // current point, taken as is.
            if(record.emrtext.ptlReference.x == 0 && record.emrtext.ptlReference.y == 0 && bounds.X == -1f && bounds.Y == -1f)
                isBounds = true;
            // Both the current-point case and the nonzero-reference case position by reference
            // point and apply alignment offsets. Any other case positions from the bounds
            // rectangle.
            if(isBounds || (record.emrtext.ptlReference.x != 0 || record.emrtext.ptlReference.y != 0)) {
                if(!isBounds) {
                    x = record.emrtext.ptlReference.x;
                    y = record.emrtext.ptlReference.y;
                    point = currentContext.PointToDevice(new Point(x, y));
                }
                // For non-left alignment, the text is measured and the offset for its alignment is
                // worked out and subtracted from the anchor point.
                if(currentContext.TextAlign != GdiWrapper.TextAlignWinGdi.TA_LEFT && (currentContext.TextAlign & GdiWrapper.TextAlignWinGdi.TA_TOP) == 0 && (currentContext.TextAlign & GdiWrapper.TextAlignWinGdi.TA_TOP) == 0) {
                    textBlockDrawn.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    if(!textBlockDrawn.DesiredSize.IsEmpty) {
                        if(!double.IsNaN(textBlockDrawn.DesiredSize.Width)) {
                            if(!double.IsNaN(textBlockDrawn.DesiredSize.Height)) {
                                double xOffset, yOffset;
                                Typeface typeface = new Typeface(textBlockDrawn.FontFamily, textBlockDrawn.FontStyle, textBlockDrawn.FontWeight, textBlockDrawn.FontStretch);
                                FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, textBlockDrawn.FontSize, Brushes.Black);
                                if((currentContext.TextAlign & GdiWrapper.TextAlignWinGdi.TA_CENTER) == GdiWrapper.TextAlignWinGdi.TA_CENTER)
                                    xOffset = textBlockDrawn.DesiredSize.Width / 2;
                                else if((currentContext.TextAlign & GdiWrapper.TextAlignWinGdi.TA_RIGHT) == GdiWrapper.TextAlignWinGdi.TA_RIGHT)
                                    xOffset = textBlockDrawn.DesiredSize.Width;
                                else
                                    xOffset = 0;
                                // TA_BASELINE uses the baseline height as the offset, and
                                // TA_BOTTOM uses the full text height.
                                if((currentContext.TextAlign & GdiWrapper.TextAlignWinGdi.TA_BASELINE) == GdiWrapper.TextAlignWinGdi.TA_BASELINE)
                                    yOffset = formattedText.Baseline;
                                else if((currentContext.TextAlign & GdiWrapper.TextAlignWinGdi.TA_BOTTOM) == GdiWrapper.TextAlignWinGdi.TA_BOTTOM)
                                    yOffset = formattedText.Height;
                                else
                                    yOffset = 0;
                                // The offset is turned by the font rotation and the world matrix,
                                // so it follows the text's drawn direction. A centred text 40 wide
                                // with no rotation moves 20 to the left.
                                if(rotateTransf != null) {
                                    Point rotatedOffsets = rotateTransf.Transform(new Point(xOffset, yOffset));
                                    xOffset = rotatedOffsets.X;
                                    yOffset = rotatedOffsets.Y;
                                }
                                if(matrixTransform != null) {
                                    Point matrixOffsets = matrixTransform.Transform(new Point(xOffset, yOffset));
                                    xOffset = matrixOffsets.X;
                                    yOffset = matrixOffsets.Y;
                                }
                                point.X -= xOffset;
                                point.Y -= yOffset;
                            }
                        }
                    }
                }
            } else {
                // The bounds origin is used, and NaN or infinite coordinates become 0.
                x = bounds.X;
                if(Double.IsNaN(x) || Double.IsInfinity(x))
                    x = 0;
                y = bounds.Y;
                if(Double.IsNaN(y) || Double.IsInfinity(y))
                    y = 0;
                // For quarter-turn and vertical-flip matrices, the origin moves by the bounds size
                // to the corner where the turned text begins. The other quarter-turn needs no
                // shift.
                if(matrixTransform != null) {
                    if(matrixTransform.Matrix.M11 == 0f && matrixTransform.Matrix.M12 == -1f && matrixTransform.Matrix.M21 == 1f && matrixTransform.Matrix.M22 == 0f) {
                        y += bounds.Height;
                        x += bounds.Width;
                    } else if(matrixTransform.Matrix.M11 == 0f && matrixTransform.Matrix.M12 == 1f && matrixTransform.Matrix.M21 == -1f && matrixTransform.Matrix.M22 == 0f) {
                    } else if(matrixTransform.Matrix.M11 == 1f && matrixTransform.Matrix.M12 == 0f && matrixTransform.Matrix.M21 == 0f && matrixTransform.Matrix.M22 == -1f) {
                        x += bounds.Width;
                        y += bounds.Height;
                    }
                }
                // Rotations of ±90 and ±270 move the origin to the matching corner. Other angles
                // rotate around the centre of the bounds, scaled by the custom metafile scale.
                if(rotateTransf != null) {
                    if(rotateTransf.Angle == -90 || rotateTransf.Angle == 270) {
                        y += bounds.Height;
                    } else if(rotateTransf.Angle == -270 || rotateTransf.Angle == 90) {
                        x += bounds.Width;
                    } else {
                        rotateTransf.CenterX = bounds.Width / 2 * currentContext.CustomMetafileScaleX;
                        rotateTransf.CenterY = bounds.Height / 2 * currentContext.CustomMetafileScaleY;
                    }
                }
                point = new Point(x, y);
                currentContext.AdjustDeviceUnits(ref point);
            }
            // A NaN or infinite final coordinate places the text at 0 on that axis.
            if(Double.IsNaN(point.X) || Double.IsInfinity(point.X))
                Canvas.SetLeft(textBlockDrawn, 0.0);
            else
                Canvas.SetLeft(textBlockDrawn, point.X);
            if(Double.IsNaN(point.Y) || Double.IsInfinity(point.Y))
                Canvas.SetTop(textBlockDrawn, 0.0);
            else
                Canvas.SetTop(textBlockDrawn, point.Y);
            Color bkColor = currentContext.BackColor;
            if(bkColor != Colors.Transparent) {
                // A background is drawn only for a non-transparent back colour, and only with
                // opaque background mode or an ExtTextOut option equal to opaque or grayed. Grayed
                // uses a gray brush.
                if(currentContext.BackgroundMixMode == GdiWrapper.MixModeWinGdi.OPAQUE || record.emrtext.fOptions == GdiWrapper.ExtTextOutWinGdi.ETO_OPAQUE || record.emrtext.fOptions == GdiWrapper.ExtTextOutWinGdi.ETO_GRAYED) {
                    SolidColorBrush brushRect;
                    if(record.emrtext.fOptions == GdiWrapper.ExtTextOutWinGdi.ETO_GRAYED)
                        brushRect = Brushes.Gray;
                    else
                        brushRect = new SolidColorBrush(currentContext.BackColor);
                    RECTL rc = record.emrtext.rcl;
                    double cx = rc.right - rc.left;
                    double cy = rc.bottom - rc.top;
                    // The record rectangle is normalised so its width and height are positive.
                    // Left 50 and right 10 give cx -40, which swaps to left 10, right 50 and cx
                    // 40.
                    if(cy < 0) {
                        int top = rc.top;
                        rc.top = rc.bottom;
                        rc.bottom = top;
                        cy = -cy;
                    }
                    if(cx < 0) {
                        int left = rc.left;
                        rc.left = rc.right;
                        rc.right = left;
                        cx = -cx;
                    }
                    Rect rcRect = new Rect(rc.left, rc.top, cx, cy);
                    // When the normalised rectangle equals the text bounds, the TextBlock's own
                    // background is used. Otherwise a filled rectangle is added before the text,
                    // so it lies beneath it.
                    if(bounds == rcRect)
                        textBlockDrawn.Background = brushRect;
                    else {
                        rcRect = currentContext.RectangleToDevice(rcRect);
                        System.Windows.Shapes.Rectangle rectangleDrawn = new System.Windows.Shapes.Rectangle();
                        Canvas.SetLeft(rectangleDrawn, rcRect.X);
                        Canvas.SetTop(rectangleDrawn, rcRect.Y);
                        rectangleDrawn.Width = rcRect.Width;
                        rectangleDrawn.Height = rcRect.Height;
                        rectangleDrawn.Fill = brushRect;
                        AddElementToCanvas(rectangleDrawn);
                    }
                }
            }
            // In a TransformGroup, children apply in order, so rotation comes first and the world
            // matrix second.
            if(rotateTransf != null && matrixTransform != null) {
                TransformGroup tGroup = new TransformGroup();
                tGroup.Children.Add(rotateTransf);
                tGroup.Children.Add(matrixTransform);
                textBlockDrawn.RenderTransform = tGroup;
            } else if(rotateTransf != null)
                textBlockDrawn.RenderTransform = rotateTransf;
            else if(matrixTransform != null)
                textBlockDrawn.RenderTransform = matrixTransform;
            if(!DisableTextScaling) {
                // Font widths of 0 and -6 skip stretching. Any other width stretches the text to
                // the bounds, converted to device units.
                if(currentContext.CurrentFont != null && currentContext.CurrentFont.FontWidth != -6 && currentContext.CurrentFont.FontWidth != 0) {
                    textBlockDrawn.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    double boundsWidth = currentContext.AdjustDeviceUnits(bounds.Width);
                    double boundsHeight = currentContext.AdjustDeviceUnits(bounds.Height);
                    // The scale is the bounds size over the measured size. Bounds 100 wide over
                    // text measured at 80 gives an X scale of 1.25.
                    var scaleTransform = new ScaleTransform(boundsWidth / textBlockDrawn.DesiredSize.Width, boundsHeight / textBlockDrawn.DesiredSize.Height);
                    // The scale goes first in the group, so it applies before any rotation or
                    // matrix.
                    if(textBlockDrawn.RenderTransform == null || textBlockDrawn.RenderTransform.Value.IsIdentity)
                        textBlockDrawn.RenderTransform = scaleTransform;
                    else {
                        var group = new TransformGroup();
                        group.Children.Add(scaleTransform);
                        group.Children.Add(textBlockDrawn.RenderTransform);
                        textBlockDrawn.RenderTransform = group;
                    }
                } else if(ProcessCharacterSpacing && charSpacing != null && string.IsNullOrEmpty(textBlockDrawn.Text.Trim()) == false) {
                    // The per-character spacing values are summed. Position counts the entries
                    // with positive spacing, or whose character in the trimmed text is '?' or
                    // above code 128. Spacing [10,10,10,0] with "abcd" gives a sum of 30 and a
                    // Position of 3.
                    int SpaceSum = 0;
                    int Position = 0;
                    int nSpaceCount = charSpacing.Length;
                    string trimedText = textBlockDrawn.Text.Trim();
                    int trimedTextLen = trimedText.Length;
                    for(int SpaceIndex = 0; SpaceIndex < nSpaceCount; SpaceIndex++) {
                        SpaceSum += charSpacing[SpaceIndex];
                        if(charSpacing[SpaceIndex] > 0 || (SpaceIndex < trimedTextLen && (trimedText[SpaceIndex] == '?' || trimedText[SpaceIndex] > 128)))
                            Position++;
                    }
                    double nSpaceSum = currentContext.AdjustScaleY(Convert.ToDouble(SpaceSum));
                    // Only the first Position characters are measured, so their width can be
                    // compared with the summed spacing.
                    if(Position < text.Length)
                        textBlockDrawn.Text = text.Substring(0, Position);
                    textBlockDrawn.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    // The ratio of the spacing width to the measured width becomes the X scale
                    // when it falls outside 1 ± LimitToScaleCustomTextWidth.
                    double nNeededSpace = nSpaceSum / textBlockDrawn.DesiredSize.Width;
                    if(nNeededSpace > 1.0 + LimitToScaleCustomTextWidth || nNeededSpace < 1.0 - LimitToScaleCustomTextWidth) {
                        var scaleTransform = new ScaleTransform();
                        scaleTransform.ScaleX = nNeededSpace;
                        if(textBlockDrawn.RenderTransform == null || textBlockDrawn.RenderTransform.Value.IsIdentity)
                            textBlockDrawn.RenderTransform = scaleTransform;
                        else {
                            var group = new TransformGroup();
                            group.Children.Add(scaleTransform);
                            group.Children.Add(textBlockDrawn.RenderTransform);
                            textBlockDrawn.RenderTransform = group;
                        }
                    }
                    // The full text is restored after the shortened text was used for measuring.
                    if(Position < text.Length) {
                        textBlockDrawn.Text = text;
                        textBlockDrawn.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    }
                }
            }
            // With removeEmptyTextBlocks set, text that is empty or only whitespace is not added.
            // A background rectangle drawn above still remains.
            if(removeEmptyTextBlocks == false || String.IsNullOrEmpty(textBlockDrawn.Text.Trim()) == false) {
                AddElementToCanvas(textBlockDrawn);
            }
        }
        /// <summary>
        /// Wraps the figures in a PathGeometry with its default fill rule.
        /// </summary>
        public static Geometry CreateOptimalGeometry(PathFigureCollection pathFigures) {
            return new PathGeometry() { Figures = pathFigures };
        }
        static Path CreateNewPath(PathFigure pathFigure, bool applyFill, bool applyStroke, Context currentContext) {
            return CreateNewPath(new PathFigureCollection() { pathFigure }, applyFill, applyStroke, currentContext);
        }
        /// <summary>
        /// Winding fill mode maps to Nonzero, and other modes keep the geometry's default even-odd
        /// rule. Fill is set only when requested and a brush exists.
        /// </summary>
        static Path CreateNewPath(PathFigureCollection pathFigures, bool applyFill, bool applyStroke, Context currentContext) {
            var pathGeometry = new PathGeometry() { Figures = pathFigures };
            if(currentContext.PolyFillMode == PolyFillMode.Winding)
                pathGeometry.FillRule = FillRule.Nonzero;
            Path drawnPath = new Path();
            if(applyFill && currentContext.CurrentBrush != null)
                drawnPath.Fill = currentContext.CurrentBrush.GetWpfBrush();
            if(applyStroke)
                SetStrokeFromPen(drawnPath, currentContext.CurrentPen, currentContext);
            drawnPath.Data = pathGeometry;
            return drawnPath;
        }
        /// <summary>
        /// Rectangles count as polygons for gradient combining.
        /// </summary>
        static bool IsPolygon(UIElement element) {
            return element is Polygon || element is System.Windows.Shapes.Rectangle;
        }
    }
}
