/*
 * Turns point sequences into WPF path geometry. The point-based builders all funnel into
 * CreatePolygonSegments, which chooses straight or cubic Bézier segments and returns the first
 * point as the start. The callers wrap those segments in a PathFigure, closed for polygons and
 * open for polylines and Bézier lines, and put that single figure in a PathGeometry. The rectangle
 * helpers just wrap a Rect.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing
{
    public class GeometryHelper
    {
        public PathGeometry CreatePolygonGeometry(IEnumerable<Point> points)
        {
            return CreatePolygonGeometry(points, false);
        }

        public PathGeometry CreateBezierGeometry(IEnumerable<Point> points)
        {
            return CreatePolygonGeometry(points, true);
        }


        /// <summary>
        /// Builds the closed Bézier figure, then reopens it so that no closing edge back to the
        /// start point is drawn.
        /// </summary>
        public PathGeometry CreateBezierLineGeometry(IEnumerable<Point> points)
        {
            PathFigure fig = CreatePolygonFigure(points, true);
            fig.IsClosed = false;
            return new PathGeometry(new PathFigureCollection() { fig });
        }

        public PathGeometry CreatePolylineGeometry(IEnumerable<Point> points)
        {
            PathFigure fig = CreatePolyline(points);
            return new PathGeometry(new PathFigureCollection() { fig });
        }

        public PathGeometry CreatePolygonGeometry(IEnumerable<Point> points, bool useBezier)
        {
            PathFigure fig = CreatePolygonFigure(points, useBezier);
            return new PathGeometry(new PathFigureCollection() { fig }); 
        }

        public RectangleGeometry CreateRectangleGeometry(Rect rect)
        {
            return new RectangleGeometry(rect);
        }

        public RectangleGeometry CreateRectangleGeometry(double x, double y, double width, double height)
        {
            Rect rect = new Rect(x, y, width, height);
            return CreateRectangleGeometry(rect);
        }

        public PathFigure CreatePolygonFigure(IEnumerable<Point> points)
        {
            return CreatePolygonFigure(points, false);
        }

        public PathFigure CreatePolygonFigure(IEnumerable<Point> points, bool useBezier)
        {
            Point startPoint;
            PathSegmentCollection segs = CreatePolygonSegments(points, useBezier, out startPoint);
            // The final true closes the figure, adding an edge from the last segment end back to
            // startPoint.
            return new PathFigure(startPoint, segs, true);
        }

        /// <summary>
        /// The first point is the start and each following three form one cubic segment, two
        /// control points then the end point; an empty sequence leaves the start at (0,0).
        /// </summary>
        PathSegmentCollection CreateBezierSegments(IEnumerable<Point> points, out Point startPoint)
        {
            startPoint = new Point(0, 0);
            PathSegmentCollection pathSegColl = new PathSegmentCollection();

            List<Point> arrPoints = new List<Point>(points);
            if (arrPoints.Count == 0)
                return pathSegColl;

            startPoint = arrPoints[0];

            // Points that do not fill a last group of three are ignored: 7 points give segments
            // from indices 1-3 and 4-6, while with 6 points indices 4 and 5 are skipped.
            for (int i = 1; i <= arrPoints.Count - 3; i += 3)
            {
                Point p1 = arrPoints[i + 0];
                Point p2 = arrPoints[i + 1];
                Point p3 = arrPoints[i + 2];

                pathSegColl.Add(new BezierSegment(p1, p2, p3, true));
            }
            return pathSegColl;
        }

        PathSegmentCollection CreateLineSegments(IEnumerable<Point> points, out Point startPoint)
        {
            // The first point becomes the start and each later one a stroked line; no points leave
            // the start at (0,0), and one point gives no segments.
            bool firstPoint = true;
            startPoint = new Point();
            PathSegmentCollection pathSegColl = new PathSegmentCollection();

            foreach (Point p in points)
            {
                if (firstPoint)
                {
                    firstPoint = false;
                    startPoint = p;
                }
                else
                    pathSegColl.Add(new LineSegment(p, true));
            }
            return pathSegColl;
        }

        public PathSegmentCollection CreatePolygonSegments(IEnumerable<Point> points, out Point startPoint)
        {
            return CreatePolygonSegments(points, false, out startPoint);
        }


        public PathFigure CreatePolyline(IEnumerable<Point> points)
        {
            Point startPoint;
            PathSegmentCollection segs = CreatePolygonSegments(points, out startPoint);
            // Same line segments as a polygon, but the false leaves the figure open.
            return new PathFigure(startPoint, segs, false);
        }

        public PathSegmentCollection CreatePolygonSegments(IEnumerable<Point> points, bool useBezier, out Point startPoint)
        {
            if (useBezier)
                return CreateBezierSegments(points, out startPoint);
            else
                return CreateLineSegments(points, out startPoint);
        }

    }
}
