/*
 * Draws highlight frames around text ranges and small arrow markers with GDI+ on a Graphics
 * surface. The public PaintFocused and PaintUnfocused overloads either take a rectangle directly
 * or turn a SourceRange into pixels through TextView.GetPoint, then call DrawSelectionBox.
 * DrawSelectionBox draws a full cut-corner box when the range sits on one line, and two corner
 * brackets (top-left of the start, bottom-right of the end) otherwise. A focused frame adds
 * fainter outer rings. DrawArrows separately picks forward and/or back arrows, straight or Bezier.
 * All geometry comes from static sizes that the static constructor sets once.
 */
using System.Windows.Forms;
using System.Drawing;
using DevExpress.CodeRush.Core;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.PlugInCore
{
    public class GdiTextHighlighter
    {
        /// <summary>
        /// Used in two ways by the Bezier code: as the divisor that spaces the control points along
        /// the 16-pixel line (16 / 3 = 5), and as the vertical bow of the curve in pixels.
        /// </summary>
        internal const int INT_BezierHOffset = 3;
        #region Static members
        /// <summary>
        /// Length in pixels of a direct arrow's shaft. It is also the width of each corner bracket
        /// drawn for a multi-line selection.
        /// </summary>
        private static int _ArrowLineLength;
        /// <summary>
        /// Height in pixels of each corner bracket that DrawSelectionBox draws for a multi-line
        /// selection.
        /// </summary>
        private static int _SelectorHeight;
        /// <summary>
        /// Vertical gap in pixels between a selection's edge and the arrow drawn above or below it.
        /// </summary>
        private static int _ArrowHStep;
        private static int _ArrowLength;
        private static int _ArrowLineWidth;
        private static int _ArrowHeight;
        /// <summary>
        /// X of the inner vertex of the forward arrow head. The back head's first edge stops this
        /// far short of ArrowLength, so both heads are thin slanted wedges rather than full
        /// triangles.
        /// </summary>
        private static int _ArrowInner;
        /// <summary>
        /// Builds the Bezier arrow head as a filled polygon. Its tip is at (0,0) and its notch at
        /// (0,-2). CustomLineCap coordinates are in pen widths, and negative y points back along
        /// the line, so with the 1-pixel pen the head is about 3 by 3 pixels. The caller owns and
        /// disposes the returned cap.
        /// </summary>
        private static CustomLineCap GetArrowCap()
        {
            PointF[] points = new PointF[] { 
                new PointF(-1.6f, -3.2f),
                new PointF( 0.0f, -2.0f),
                new PointF( 1.6f, -3.2f),
                new PointF( 0.0f,  0.0f),
            };
            // The path is only needed while the cap is built, so it is disposed on leaving the
            // using block.
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddPolygon(points);
                return new CustomLineCap(path, null);
            }
        }
        /// <summary>
        /// The sizes must be assigned before the two Calculate calls, because those methods bake
        /// the current sizes into the shared arrow point arrays. Moving the calls earlier would
        /// build the arrows from zeros.
        /// </summary>
        static GdiTextHighlighter()
        {
            _ArrowHStep = 3;
            _ArrowLineLength = 16;
            _ArrowLength = 6;
            _ArrowHeight = 3;
            _ArrowLineWidth = 1;
            _ArrowInner = 2;
            _SelectorHeight = 10;
            // The arrow shapes are computed once here and reused for every arrow drawn later.
            // Changing a size field afterwards would not reshape the arrows.
            CalculateForwardArrowPoints();
            CalculateBackArrowPoints();
        }
        /// <summary>
        /// Moves each bracket one pixel outward so the next, fainter frame ring lands just outside
        /// the previous one.
        /// </summary>
        private static void ExpandRects(ref Rectangle start, ref Rectangle end)
        {
            // If either bracket is empty, neither is changed, so further rings would overdraw the
            // same pixels.
            if (start.IsEmpty || end.IsEmpty)
                return;
            // The start bracket grows only up and to the left. Left and top drop by 1 and width
            // and height grow by 1, so its right and bottom edges stay where they were.
            start = new Rectangle(start.Left - 1, start.Top - 1, start.Width + 1, start.Height + 1);
            // The end bracket keeps its left and top edges and grows only to the right and down.
            // This mirrors the start bracket, whose top and left edges are the ones drawn.
            end = new Rectangle(end.Left, end.Top, end.Width + 1, end.Height + 1);
        }
        /// <summary>
        /// Forward head template with vertices (0,0), (6,3) and (2,3). Its rightmost vertex sits on
        /// the shaft, so the head rises up and to the left of the shaft's end.
        /// </summary>
        private static void CalculateForwardArrowPoints()
        {
            // The loop below gives the first point Start, the middle ones Line, and the last one
            // Line plus CloseSubpath, which closes the triangle for filling.
            _ForwardArrowPoints = new PointF[3];
            _ForwardArrowPoints[0] = new PointF(0, 0);
            _ForwardArrowPoints[1] = new PointF(_ArrowLength, _ArrowHeight);
            _ForwardArrowPoints[2] = new PointF(_ArrowInner, _ArrowHeight);
            _ForwardArrowPointTypes = new byte[_ForwardArrowPoints.Length];
            for (int i = 0; i < _ForwardArrowPoints.Length; i++)
                if (i == 0)
                    _ForwardArrowPointTypes[i] = (byte)PathPointType.Start;
                else if (i == _ForwardArrowPoints.Length - 1)
                    _ForwardArrowPointTypes[i] = (byte)(PathPointType.CloseSubpath | PathPointType.Line);
                else
                    _ForwardArrowPointTypes[i] = (byte)PathPointType.Line;
        }
        /// <summary>
        /// Back head template with vertices (0,0), (4,0) and (6,3). Its top edge lies on the shaft
        /// and the wedge drops below it, the mirror of the forward head.
        /// </summary>
        private static void CalculateBackArrowPoints()
        {
            _BackArrowPoints = new PointF[3];
            _BackArrowPoints[0] = new PointF(0, 0);
            _BackArrowPoints[1] = new PointF(_ArrowLength - _ArrowInner, 0);
            _BackArrowPoints[2] = new PointF(_ArrowLength, _ArrowHeight);
            _BackArrowPointTypes = new byte[_BackArrowPoints.Length];
            for (int i = 0; i < _BackArrowPoints.Length; i++)
                if (i == 0)
                    _BackArrowPointTypes[i] = (byte)PathPointType.Start;
                else if (i == _BackArrowPoints.Length - 1)
                    _BackArrowPointTypes[i] = (byte)(PathPointType.CloseSubpath | PathPointType.Line);
                else
                    _BackArrowPointTypes[i] = (byte)PathPointType.Line;
        }
        /// <summary>
        /// Shared, read-only templates at the origin. CreateForwardArrowPath and
        /// CreateBackArrowPath copy them into a new path and translate it, so the arrays themselves
        /// are never moved.
        /// </summary>
        private static PointF[] _ForwardArrowPoints;
        private static byte[] _ForwardArrowPointTypes;
        private static PointF[] _BackArrowPoints;
        private static byte[] _BackArrowPointTypes;
        /// <summary>
        /// Returns a new path holding the forward head template shifted to p. The caller must
        /// dispose it, as DrawForwardDirectArrow does after filling and outlining it.
        /// </summary>
        private static GraphicsPath CreateForwardArrowPath(Point p)
        {
            GraphicsPath path = new GraphicsPath(_ForwardArrowPoints, _ForwardArrowPointTypes);
            // Translation is applied through a matrix on the whole path, so the template arrays
            // keep their origin-based coordinates.
            Matrix m = new Matrix();
            m.Translate(p.X, p.Y);
            path.Transform(m);
            m.Dispose();
            return path;
        }
        private static GraphicsPath CreateBackArrowPath(Point p)
        {
            GraphicsPath path = new GraphicsPath(_BackArrowPoints, _BackArrowPointTypes);
            Matrix m = new Matrix();
            m.Translate(p.X, p.Y);
            path.Transform(m);
            m.Dispose();
            return path;
        }
        /// <summary>
        /// Draws a straight 16-pixel shaft 3 pixels above startBoundsPoint with the head at its
        /// right end. A single-line selection (isCorrectRect) right-aligns the shaft to
        /// endBoundsPoint.X. Otherwise it starts at startBoundsPoint.X, over the top-left bracket.
        /// </summary>
        private static void DrawForwardDirectArrow(Graphics gr, Color color, bool isCorrectRect, Point startBoundsPoint, Point endBoundsPoint)
        {
            Point arrowStartPoint;
            GraphicsPath arrowPath;
            if (isCorrectRect)
            {
                // With end X = 200 and start Y = 50, the head template origin goes to (194, 44).
                // The head spans (194,44), (200,47) and (196,47), and the shaft runs from (184,47)
                // to (200,47), so the tip meets the shaft's end.
                arrowStartPoint = new Point(endBoundsPoint.X - _ArrowLength, startBoundsPoint.Y - (_ArrowHStep + _ArrowHeight));
                arrowPath = CreateForwardArrowPath(arrowStartPoint);
                using (Brush brush = new SolidBrush(color))
                {
                    gr.FillPath(brush, arrowPath);
                }
                using (Pen pen = new Pen(color, _ArrowLineWidth))
                {
                    gr.DrawPath(pen, arrowPath);
                    gr.DrawLine(pen, new Point(endBoundsPoint.X - _ArrowLineLength, startBoundsPoint.Y - _ArrowHStep), new Point(endBoundsPoint.X, startBoundsPoint.Y - _ArrowHStep));
                }
            }
            else
            {
                // Same shape, but left-aligned. The head origin is start X + 16 - 6, so the head
                // still ends at the shaft's right end at start X + 16.
                arrowStartPoint = new Point(startBoundsPoint.X + _ArrowLineLength - _ArrowLength, startBoundsPoint.Y - (_ArrowHStep + _ArrowHeight));
                arrowPath = CreateForwardArrowPath(arrowStartPoint);
                using (Brush brush = new SolidBrush(color))
                {
                    gr.FillPath(brush, arrowPath);
                }
                using (Pen pen = new Pen(color, _ArrowLineWidth))
                {
                    gr.DrawPath(pen, arrowPath);
                    gr.DrawLine(pen, new Point(startBoundsPoint.X, startBoundsPoint.Y - _ArrowHStep), new Point(startBoundsPoint.X + _ArrowLineLength, startBoundsPoint.Y - _ArrowHStep));
                }
            }
            // Both branches assign arrowPath, so this single dispose releases the path created in
            // either case.
            arrowPath.Dispose();

        }
        /// <summary>
        /// Draws a straight shaft 3 pixels below endBoundsPoint with the head at its left end,
        /// mirroring the forward arrow. A single line puts the shaft under the start X, and
        /// multiple lines put it under the bottom-right bracket.
        /// </summary>
        private static void DrawBackDirectArrow(Graphics gr, Color color, bool isCorrectRect, Point startBoundsPoint, Point endBoundsPoint)
        {
            Point arrowPoint;
            GraphicsPath arrowPath;
            // Both branches use the same y, so a back arrow always sits under the bottom edge,
            // whichever shape the selection has.
            int y = endBoundsPoint.Y + _ArrowHStep;
            if (isCorrectRect)
            {
                // The head origin is the shaft's left end. The template then extends 4 pixels
                // along the shaft and slopes down 3 pixels below it.
                arrowPoint = new Point(startBoundsPoint.X, y);
                arrowPath = CreateBackArrowPath(arrowPoint);
                using (Brush brush = new SolidBrush(color))
                {
                    gr.FillPath(brush, arrowPath);
                }
                using (Pen pen = new Pen(color, _ArrowLineWidth))
                {
                    gr.DrawPath(pen, arrowPath);
                    gr.DrawLine(pen, new Point(startBoundsPoint.X, y), new Point(startBoundsPoint.X + _ArrowLineLength, y));
                }
            }
            else
            {
                // The shaft ends at endBoundsPoint.X and starts 16 pixels to its left, for example
                // from 184 to 200 when end X is 200.
                int x = endBoundsPoint.X - _ArrowLineLength;
                arrowPoint = new Point(x, y);
                arrowPath = CreateBackArrowPath(arrowPoint);
                using (Brush brush = new SolidBrush(color))
                {
                    gr.FillPath(brush, arrowPath);
                }
                using (Pen pen = new Pen(color, _ArrowLineWidth))
                {
                    gr.DrawPath(pen, arrowPath);
                    gr.DrawLine(pen, new Point(x, y), new Point(endBoundsPoint.X, y));
                }
            }
            arrowPath.Dispose();

        }
        /// <summary>
        /// Fills the four points of a short forward curve that is centred on endBoundsPoint.X and
        /// spans 16 pixels. Every output is cleared first, so each out parameter is assigned on all
        /// paths.
        /// </summary>
        private static void GetForwardBezierPoints(Point startBoundsPoint, Point endBoundsPoint, bool isCorrectRect, out Point startPoint, out Point middlePoint1, out Point middlePoint2, out Point endPoint)
        {
            startPoint = Point.Empty;
            endPoint = Point.Empty;
            middlePoint1 = Point.Empty;
            middlePoint2 = Point.Empty;
            // With the 16-pixel line length, the half length is 8 and the control points sit 5 and
            // 10 pixels right of the start. Integer division drops the remainder of 16 / 3.
            int halfLineLength = _ArrowLineLength / 2;
            int middleOffset1 = _ArrowLineLength / INT_BezierHOffset;
            int middleOffset2 = 2 * middleOffset1;
            if (isCorrectRect)
            {
                // For a single line, the curve starts 3 pixels above the top edge, 8 pixels left
                // of end X. It ends on the top edge 8 pixels right of it, and its control points
                // bow 3 pixels further up.
                startPoint = new Point(endBoundsPoint.X - halfLineLength, startBoundsPoint.Y - _ArrowHStep);
                endPoint = new Point(endBoundsPoint.X + halfLineLength, startBoundsPoint.Y);

                int middleY = startPoint.Y - INT_BezierHOffset;
                middlePoint1 = new Point(startPoint.X + middleOffset1, middleY);
                middlePoint2 = new Point(startPoint.X + middleOffset2, middleY);
            }
            else
            {
                // For multiple lines, the curve hangs below the bottom edge instead. It starts 3
                // pixels below, bows 3 more pixels down, and ends on the bottom edge.
                startPoint = new Point(endBoundsPoint.X - halfLineLength, endBoundsPoint.Y + _ArrowHStep);
                endPoint = new Point(endBoundsPoint.X + halfLineLength, endBoundsPoint.Y);

                int middleY = startPoint.Y + INT_BezierHOffset;
                middlePoint1 = new Point(startPoint.X + middleOffset1, middleY);
                middlePoint2 = new Point(startPoint.X + middleOffset2, middleY);
            }
        }
        /// <summary>
        /// Mirror of GetForwardBezierPoints centred on startBoundsPoint.X. The curve runs right to
        /// left, so the control points are subtracted from the start X.
        /// </summary>
        private static void GetBackBezierPoints(Point startBoundsPoint, Point endBoundsPoint, bool isCorrectRect, out Point startPoint, out Point middlePoint1, out Point middlePoint2, out Point endPoint)
        {
            startPoint = Point.Empty;
            endPoint = Point.Empty;
            middlePoint1 = Point.Empty;
            middlePoint2 = Point.Empty;
            int halfLineLength = _ArrowLineLength / 2;
            int middleOffset1 = _ArrowLineLength / INT_BezierHOffset;
            int middleOffset2 = 2 * middleOffset1;
            if (isCorrectRect)
            {
                // A single line puts the back curve below the bottom edge (endBoundsPoint.Y). Here
                // the vertical sides are swapped compared with the forward curve.
                startPoint = new Point(startBoundsPoint.X + halfLineLength, endBoundsPoint.Y + _ArrowHStep);
                endPoint = new Point(startBoundsPoint.X - halfLineLength, endBoundsPoint.Y);

                int middleY = startPoint.Y + INT_BezierHOffset;
                middlePoint1 = new Point(startPoint.X - middleOffset1, middleY);
                middlePoint2 = new Point(startPoint.X - middleOffset2, middleY);
            }
            else
            {
                // For multiple lines, the back curve sits above the top edge of the start
                // position.
                startPoint = new Point(startBoundsPoint.X + halfLineLength, startBoundsPoint.Y - _ArrowHStep);
                endPoint = new Point(startBoundsPoint.X - halfLineLength, startBoundsPoint.Y);

                int middleY = startPoint.Y - INT_BezierHOffset;
                middlePoint1 = new Point(startPoint.X - middleOffset1, middleY);
                middlePoint2 = new Point(startPoint.X - middleOffset2, middleY);
            }
        }
        /// <summary>
        /// Draws one cubic Bezier with the custom arrow cap at its end point. It returns without
        /// drawing when the surface is null or any point equals Point.Empty.
        /// </summary>
        private static void DrawBezierLine(Graphics gr, Color color, Point startPoint, Point endPoint, Point middlePoint1, Point middlePoint2)
        {
            if (gr == null || startPoint == Point.Empty || endPoint == Point.Empty || middlePoint1 == Point.Empty || middlePoint2 == Point.Empty)
                return;
            // The caller's smoothing mode is saved and restored in the finally block, so the
            // anti-aliasing needed for the curve does not leak into later drawing on the same
            // surface.
            SmoothingMode prevValue = gr.SmoothingMode;
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            try
            {
                // The cap is attached to the pen as its end cap, so the arrow head points along
                // the curve's final tangent at endPoint.
                using (Pen pen = new Pen(color, _ArrowLineWidth))
                using (CustomLineCap cap = GetArrowCap())
                {
                    pen.CustomEndCap = cap;
                    gr.DrawBezier(pen, startPoint, middlePoint1, middlePoint2, endPoint);
                }
            }
            finally
            {
                gr.SmoothingMode = prevValue;
            }
        }
        /// <summary>
        /// Works out the forward curve points and then draws them. The Empty check here repeats the
        /// one inside DrawBezierLine.
        /// </summary>
        private static void DrawForwardBezierArrow(Graphics gr, Color color, bool isCorrectRect, Point startBoundsPoint, Point endBoundsPoint)
        {
            Point startPoint;
            Point middlePoint1;
            Point middlePoint2;
            Point endPoint;
            GetForwardBezierPoints(startBoundsPoint, endBoundsPoint, isCorrectRect, out startPoint, out middlePoint1, out middlePoint2, out endPoint);
            // Any point equal to (0,0) counts as "no point" here, and the whole curve is skipped.
            if (startPoint.IsEmpty || endPoint.IsEmpty || middlePoint1.IsEmpty || middlePoint2.IsEmpty)
                return;
            DrawBezierLine(gr, color, startPoint, endPoint, middlePoint1, middlePoint2);
        }
        private static void DrawBackBezierArrow(Graphics gr, Color color, bool isCorrectRect, Point startBoundsPoint, Point endBoundsPoint)
        {
            Point startPoint;
            Point middlePoint1;
            Point middlePoint2;
            Point endPoint;
            GetBackBezierPoints(startBoundsPoint, endBoundsPoint, isCorrectRect, out startPoint, out middlePoint1, out middlePoint2, out endPoint);
            if (startPoint == Point.Empty || endPoint == Point.Empty || middlePoint1 == Point.Empty || middlePoint2 == Point.Empty)
                return;
            DrawBezierLine(gr, color, startPoint, endPoint, middlePoint1, middlePoint2);
        }
        /// <summary>
        /// Chooses a straight or a Bezier forward arrow. An arrowType other than Direct or Bezier
        /// draws nothing.
        /// </summary>
        private static void DrawForwardArrow(Graphics gr, Color color, bool isCorrectRect, SelectorArrowType arrowType, Point startBoundsPoint, Point endBoundsPoint)
        {
            switch (arrowType)
            {
                case SelectorArrowType.Direct:
                    DrawForwardDirectArrow(gr, color, isCorrectRect, startBoundsPoint, endBoundsPoint);
                    break;
                case SelectorArrowType.Bezier:
                    DrawForwardBezierArrow(gr, color, isCorrectRect, startBoundsPoint, endBoundsPoint);
                    break;
            }
        }
        private static void DrawBackArrow(Graphics gr, Color color, bool isCorrectRect, SelectorArrowType arrowType, Point startBoundsPoint, Point endBoundsPoint)
        {
            switch (arrowType)
            {
                case SelectorArrowType.Direct:
                    DrawBackDirectArrow(gr, color, isCorrectRect, startBoundsPoint, endBoundsPoint);
                    break;
                case SelectorArrowType.Bezier:
                    DrawBackBezierArrow(gr, color, isCorrectRect, startBoundsPoint, endBoundsPoint);
                    break;
            }
        }
        /// <summary>
        /// Read-only access to the shared sizes for other types in this assembly. No setters exist,
        /// so the geometry stays as the static constructor set it.
        /// </summary>
        internal static int ArrowHStep { get { return _ArrowHStep; } }
        internal static int ArrowLineLength { get { return _ArrowLineLength; } }
        internal static int ArrowLength { get { return _ArrowLength; } }
        internal static int ArrowHeight { get { return _ArrowHeight; } }
        internal static int ArrowLineWidth { get { return _ArrowLineWidth; } }
        internal static int ArrowInner { get { return _ArrowInner; } }

        #region DrawFrame
        /// <summary>
        /// Draws a single pixel by painting a 1x1 bitmap unscaled. A new bitmap is created and
        /// disposed on every call.
        /// </summary>
        private static void DrawPixel(Graphics g, Color color, int x, int y)
        {
            using (Bitmap b = new Bitmap(1, 1))
            {
                b.SetPixel(0, 0, color);
                g.DrawImageUnscaled(b, x, y);
            }
        }
        /// <summary>
        /// Draws one ring of a multi-line selection: a top-left bracket on start and a bottom-right
        /// bracket on end, each with a diagonal corner cut of the given radius. It then widens both
        /// rectangles for the next ring.
        /// </summary>
        private static void DrawFrame(Graphics gr, Color color, float transparence, int radius, bool makeFilling, ref Rectangle start, ref Rectangle end)
        {
            // FromArgb replaces the colour's alpha. The factors used by DrawSelectionBox give 255
            // * 0.5 = 127, 255 * 0.25 = 63 and 255 * 0.12 = 30 after truncation.
            if (transparence != 1.0f)
                color = Color.FromArgb((int)(255 * transparence), color);
            using (Pen pen = new Pen(color))
            {
                // The top edge starts one pixel past the cut, and the diagonal below joins (left,
                // top + radius) to (left + radius, top). Together they form the bevelled top-left
                // corner.
                gr.DrawLine(pen, new Point(start.Left + radius + 1, start.Top), new Point(start.Right, start.Top));
                gr.DrawLine(pen, new Point(start.Left, start.Top + radius + 1), new Point(start.Left, start.Bottom));
                gr.DrawLine(pen, new Point(start.Left, start.Top + radius), new Point(start.Left + radius, start.Top));

                // The end bracket draws only its bottom and right edges, with the bevel at the
                // bottom-right corner.
                gr.DrawLine(pen, new Point(end.Left, end.Bottom), new Point(end.Right - radius - 1, end.Bottom));
                gr.DrawLine(pen, new Point(end.Right, end.Bottom - radius - 1), new Point(end.Right, end.Top));
                gr.DrawLine(pen, new Point(end.Right, end.Bottom - radius), new Point(end.Right - radius, end.Bottom));
            }
            // These pixels lie just inside each diagonal. They thicken the bevel so the fainter
            // outer rings leave no gaps at the corners.
            if (makeFilling)
            {
                DrawPixel(gr, color, start.Left + 1, start.Top + radius);
                DrawPixel(gr, color, start.Left, start.Top + radius + 1);
                DrawPixel(gr, color, end.Right - 1, end.Bottom - radius);
                DrawPixel(gr, color, end.Right - radius, end.Bottom - 1);
            }
            // The rectangles are passed by ref so the caller's bounds move outward here, ready for
            // the next DrawFrame call.
            ExpandRects(ref start, ref end);
        }
        /// <summary>
        /// Returns the eight vertices of a rectangle with all four corners cut by radius, going
        /// clockwise from the top edge's left end. For example, (0,0,10,6) with radius 1 gives
        /// (1,0), (9,0), (10,1), (10,5), (9,6), (1,6), (0,5) and (0,1).
        /// </summary>
        private static Point[] GetCornerPoints(int left, int top, int width, int height, int radius)
        {
            Point[] points = new Point[8];
            points[0] = new Point(left + radius, top);
            int right = left + width;
            points[1] = new Point(right - radius, top);
            points[2] = new Point(right, top + radius);
            int bottom = top + height;
            points[3] = new Point(right, bottom - radius);
            points[4] = new Point(right - radius, bottom);
            points[5] = new Point(left + radius, bottom);
            points[6] = new Point(left, bottom - radius);
            points[7] = new Point(left, top + radius);
            return points;
        }
        /// <summary>
        /// Point types for one closed polygon of the given length: Start first, then Line, and Line
        /// plus CloseSubpath last. For length 1 the single point gets Start.
        /// </summary>
        private static byte[] GetPointTypes(int length)
        {
            byte[] pointTypes = new byte[length];
            for (int i = 0; i < length; i++)
                if (i == 0)
                    pointTypes[i] = (byte)PathPointType.Start;
                else if (i == length - 1)
                    pointTypes[i] = (byte)(PathPointType.CloseSubpath | PathPointType.Line);
                else
                    pointTypes[i] = (byte)PathPointType.Line;
            return pointTypes;
        }
        /// <summary>
        /// Builds the cut-corner outline as a closed path for filling. The caller disposes it.
        /// </summary>
        private static GraphicsPath GetCornerPath(int left, int top, int width, int height, int radius)
        {
            Point[] points = GetCornerPoints(left, top, width, height, radius);
            if (points == null || points.Length == 0)
                return null;
            byte[] pointTypes = GetPointTypes(points.Length);
            return new GraphicsPath(points, pointTypes);
        }
        private static void FillCornerRect(Graphics g, Color color, Rectangle rect, int radius)
        {
            FillCornerRect(g, color, rect.Left, rect.Top, rect.Width, rect.Height, radius);
        }
        /// <summary>
        /// Fills the cut-corner shape with a solid colour. Color.Transparent is skipped altogether,
        /// which is how the focused paint calls leave the box unfilled.
        /// </summary>
        private static void FillCornerRect(Graphics g, Color color, int left, int top, int width, int height, int radius)
        {
            // This test compares against the named Transparent colour, so a transparent colour
            // built another way would still go on to fill.
            if (color == Color.Transparent)
                return;
            using (Brush brush = new SolidBrush(color))
            {
                using (GraphicsPath path = GetCornerPath(left, top, width, height, radius))
                    if (path != null)
                        g.FillPath(brush, path);
            }
        }
        private static void DrawCornerRect(Graphics g, Pen p, Rectangle rect, int radius, bool makeFillingOfConers)
        {
            DrawCornerRect(g, p, rect.Left, rect.Top, rect.Width, rect.Height, radius, makeFillingOfConers);
        }
        /// <summary>
        /// Outlines the cut-corner rectangle as one path of straight edges and diagonal corners.
        /// Optionally it adds inner pixels that thicken the diagonals.
        /// </summary>
        private static void DrawCornerRect(Graphics g, Pen p, int left, int top, int width, int height, int radius, bool makeFillingOfConers)
        {
            SmoothingMode prevValue = g.SmoothingMode;
            // Default smoothing keeps the one-pixel edges sharp. The caller's mode is restored in
            // the finally block.
            g.SmoothingMode = SmoothingMode.Default;
            try
            {
                GraphicsPath path = new GraphicsPath();
                // Each straight edge stops one pixel short of the diagonals. Each diagonal runs
                // from (edge, offset radius) to (offset radius, edge), so the straight and
                // diagonal parts meet without drawing the corner pixels twice.
                path.AddLine(left + radius + 1, top, left + width - radius - 1, top);

                path.AddLine(left + width - radius, top, left + width, top + radius);
                path.AddLine(left + width, top + radius + 1, left + width, top + height - radius - 1);

                path.AddLine(left + width, top + height - radius, left + width - radius, top + height);
                path.AddLine(left + width - radius - 1, top + height, left + radius + 1, top + height);

                path.AddLine(left + radius, top + height, left, top + height - radius);
                path.AddLine(left, top + height - radius - 1, left, top + radius + 1);

                path.AddLine(left, top + radius, left + radius, top);
                g.DrawPath(p, path);
                path.Dispose();
                // The eight pixels sit one pixel inside each end of the four diagonals, where an
                // outer ring would otherwise show a gap.
                if (makeFillingOfConers)
                {
                    DrawPixel(g, p.Color, left + width - radius, top + 1);
                    DrawPixel(g, p.Color, left + width - 1, top + radius);

                    DrawPixel(g, p.Color, left + width - 1, top + height - radius);
                    DrawPixel(g, p.Color, left + width - radius, top + height - 1);

                    DrawPixel(g, p.Color, left + radius, top + height - 1);
                    DrawPixel(g, p.Color, left + 1, top + height - radius);

                    DrawPixel(g, p.Color, left + 1, top + radius);
                    DrawPixel(g, p.Color, left + radius, top + 1);
                }
            }
            finally
            {
                g.SmoothingMode = prevValue;
            }
        }
        /// <summary>
        /// Draws one full ring of a single-line selection, then grows bounds by one pixel on every
        /// side. Each further call therefore draws its ring just outside the previous one.
        /// </summary>
        private static void DrawFrame(Graphics gr, Color color, float transparence, int radius, bool makeFillingOfConers, ref Rectangle bounds)
        {
            if (transparence != 1.0f)
                color = Color.FromArgb((int)(255 * transparence), color);
            using (Pen p = new Pen(color))
            {
                DrawCornerRect(gr, p, bounds, radius, makeFillingOfConers);
                // Inflate(1,1) moves the left and top edges out by 1 and adds 2 to the width and
                // height.
                bounds.Inflate(1, 1);
            }
        }
        #endregion DrawFrame
        #endregion Static members

        #region Instance members
        /// <summary>
        /// Left draws only the forward arrow, Right only the back arrow, and Middle both. Any other
        /// position draws nothing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void DrawArrows(Graphics gr, SelectorPosition selectorPosition, SelectorArrowType arrowType, Color color, bool isCorrectRect, Point startBoundsPoint, Point endBoundsPoint)
        {
            switch (selectorPosition)
            {
                case SelectorPosition.Left:
                    DrawForwardArrow(gr, color, isCorrectRect, arrowType, startBoundsPoint, endBoundsPoint);
                    break;
                case SelectorPosition.Middle:
                    DrawForwardArrow(gr, color, isCorrectRect, arrowType, startBoundsPoint, endBoundsPoint);
                    DrawBackArrow(gr, color, isCorrectRect, arrowType, startBoundsPoint, endBoundsPoint);
                    break;
                case SelectorPosition.Right:
                    DrawBackArrow(gr, color, isCorrectRect, arrowType, startBoundsPoint, endBoundsPoint);
                    break;
            }
        }
        /// <summary>
        /// isCorrectRect chooses between a full box (the selection fits one line) and two corner
        /// brackets (it spans lines). For brackets, start and end are used only as the top-left and
        /// bottom-right anchor points.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void DrawSelectionBox(Graphics gr, Color borderColor, Color fillColor, bool isCorrectRect, bool useGradient, Point start, Point end)
        {
            if (isCorrectRect)
            {
                int radius = 1;
                // The width and height come from the two corners. A 40 by 15 box from (100,20) to
                // (140,35) is filled first, so the border lines are drawn on top of the fill.
                Rectangle bounds = new Rectangle(start.X, start.Y, end.X - start.X, end.Y - start.Y);
                FillCornerRect(gr, fillColor, bounds, radius);
                // radius++ passes 1 to this first, solid ring, and every gradient ring after it
                // uses 2, matching the wider cut on the larger outer rectangles.
                DrawFrame(gr, borderColor, 1.0f, radius++, false, ref bounds);
                if (useGradient)
                {
                    // The gradient adds three outer rings at alpha 127, 63 and 30. Only the two
                    // faintest fill their corners, since DrawFrame's ref bounds grow by a pixel
                    // after each ring.
                    DrawFrame(gr, borderColor, 0.5f, radius, false, ref bounds);
                    DrawFrame(gr, borderColor, 0.25f, radius, true, ref bounds);
                    DrawFrame(gr, borderColor, 0.12f, radius, true, ref bounds);
                }
            }
            else
            {
                int radius = 1;
                // The top-left bracket is 16 by 10 pixels and anchored at start. No fill is drawn
                // for multi-line selections.
                Rectangle bounds1 = new Rectangle(start.X, start.Y, _ArrowLineLength, _SelectorHeight);
                // The bottom-right bracket is the same size and anchored so that its right and
                // bottom edges fall on end. For end (300,80) it spans (284,70) to (300,80).
                Rectangle bounds2 = new Rectangle(end.X - _ArrowLineLength, end.Y - _SelectorHeight, _ArrowLineLength, _SelectorHeight);
                DrawFrame(gr, borderColor, 1.0f, radius++, false, ref bounds1, ref bounds2);
                if (useGradient)
                {
                    DrawFrame(gr, borderColor, 0.5f, radius, false, ref bounds1, ref bounds2);
                    DrawFrame(gr, borderColor, 0.25f, radius, true, ref bounds1, ref bounds2);
                    DrawFrame(gr, borderColor, 0.12f, radius, true, ref bounds1, ref bounds2);
                }
            }
        }
        #region HandleSelection
        /// <summary>
        /// Converts a source range to a pixel rectangle that runs from the range start to the range
        /// end, plus one line height. singleLine reports whether both ends share a Y coordinate. An
        /// empty range, or a point that GetPoint returns as empty or with an int.MinValue or
        /// int.MaxValue coordinate, gives Rectangle.Empty.
        /// </summary>
        private static Rectangle GetRectangle(TextView view, SourceRange range, out bool singleLine)
        {
            singleLine = true;
            if (range.IsEmpty)
                return Rectangle.Empty;
            Point start = view.GetPoint(range.Start);
            Point end = view.GetPoint(range.End);
            // Ranges whose ends map to those extreme values are treated as not drawable, and
            // nothing is painted for them.
            if (start.IsEmpty || end.IsEmpty || start.X == int.MaxValue || start.Y == int.MinValue || start.X == int.MinValue || start.Y == int.MaxValue
                || end.X == int.MaxValue || end.Y == int.MinValue || end.X == int.MinValue || end.Y == int.MaxValue)
                return Rectangle.Empty;
            // singleLine is set only after the range and both points pass the checks. The early
            // returns leave it true.
            singleLine = start.Y == end.Y;
            // GetPoint gives the top of the end position, so adding LineHeight puts the bottom
            // edge under the last line. For example, start (100,20) and end (140,20) with a line
            // height of 15 give (100,20,40,15). For a multi-line range the width can be negative,
            // but only the two corners are used later.
            end.Offset(0, view.LineHeight);
            return new Rectangle(start, new Size(end.X - start.X, end.Y - start.Y));
        }
        public static void PaintFocused(TextView view, SourceRange range, Color borderColor)
        {
            PaintFocused(view, range, borderColor, 0, 0);
        }
        /// <summary>
        /// Paints the focused look: border with gradient rings and no fill. A null view or an
        /// undrawable range does nothing, and so does a view that is not an IGdiTextView, since
        /// that is the only source of a Graphics surface.
        /// </summary>
        public static void PaintFocused(TextView view, SourceRange range, Color borderColor, int inflateWidth, int inflateHeight)
        {
            if (view == null)
                return;
            bool singleLine;
            Rectangle visibleRect = GetRectangle(view, range, out singleLine);
            if (visibleRect.IsEmpty)
                return;
            // Inflating shifts the location as well as the size, so the corners passed on below
            // are the inflated ones.
            visibleRect.Inflate(inflateWidth, inflateHeight);

            // The bottom-right corner is rebuilt as X + Width and Y + Height, because
            // DrawSelectionBox takes two points, not a rectangle.
            IGdiTextView igdiView = view as IGdiTextView;
            if (igdiView != null)
                DrawSelectionBox(igdiView.Graphics, borderColor, Color.Transparent, singleLine, true, visibleRect.Location, new Point(visibleRect.X + visibleRect.Width, visibleRect.Y + visibleRect.Height));
        }
        public static void PaintUnfocused(TextView view, SourceRange range, Color borderColor, Color fillColor)
        {
            PaintUnfocused(view, range, borderColor, fillColor, 0, 0);
        }
        /// <summary>
        /// Paints the unfocused look: fill plus a single border with no gradient. Otherwise it
        /// follows the same path and early returns as the focused overload.
        /// </summary>
        public static void PaintUnfocused(TextView view, SourceRange range, Color borderColor, Color fillColor, int inflateWidth, int inflateHeight)
        {
            if (view == null)
                return;
            bool singleLine;
            Rectangle visibleRect = GetRectangle(view, range, out singleLine);
            if (visibleRect.IsEmpty)
                return;
            visibleRect.Inflate(inflateWidth, inflateHeight);
            
            IGdiTextView igdiView = view as IGdiTextView;
            if (igdiView != null)
                DrawSelectionBox(igdiView.Graphics, borderColor, fillColor, singleLine, false, visibleRect.Location, new Point(visibleRect.X + visibleRect.Width, visibleRect.Y + visibleRect.Height));
        }
        #endregion HandleSelection

        /// <summary>
        /// Treats rect as a single-line box and always draws a full framed rectangle with gradient
        /// rings and no fill.
        /// </summary>
        public static void PaintFocused(Graphics gr, Rectangle rect, Color borderColor)
        {
            DrawSelectionBox(gr, borderColor, Color.Transparent, true, true, rect.Location, new Point(rect.X + rect.Width, rect.Y + rect.Height));
        }

        /// <summary>
        /// Treats rect as a single-line box with fill and a single border and no gradient rings. It
        /// needs no TextView and no IGdiTextView.
        /// </summary>
        public static void PaintUnfocused(Graphics gr, Rectangle rect, Color borderColor, Color fillColor)
        {
            DrawSelectionBox(gr, borderColor, fillColor, true, false, rect.Location, new Point(rect.X + rect.Width, rect.Y + rect.Height));
        }
        #endregion Instance members
    }
}
