/*
 * Builds closed WPF path figures for arrow, pointer and spike shapes. Each public method turns the
 * WPF start point into the platform point type, gets the shape's vertex list from ShapeHelper, and
 * hands it to CreateFigure. Convert makes the first vertex the figure's start point and each later
 * vertex a line segment. The figure is then closed back to its start. SetOpacity separately scales
 * a color's alpha.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;

namespace DevExpress.ZenmeRix.Platform.Wpf.Shapes {
    public static class WpfShapeHelper {
        private static List<LineSegment> Convert(DevExpress.ZenmeRix.Platform.Drawing.Point[] points, out Point startPoint) {
            startPoint = new Point();
            List<LineSegment> segments = new List<LineSegment>();
            // With null or empty input the start point stays at (0,0) and no segments are
            // returned, so the figure is empty.
            if (points == null || points.Length == 0)
                return segments;
            startPoint = DevExpress.ZenmeRix.Platform.Drawing.Point.ConvertTo<Point>(points[0]);
            for (int i = 1; i < points.Length; i++)
                segments.Add(new LineSegment(DevExpress.ZenmeRix.Platform.Drawing.Point.ConvertTo<Point>(points[i]), true));

            return segments;
        }
        private static PathFigure CreateFigure(DevExpress.ZenmeRix.Platform.Drawing.Point[] points) {
            Point startPoint;
            List<LineSegment> segments = Convert(points, out startPoint);
            return CreateFigure(startPoint, segments);
        }
        private static PathFigure CreateFigure(Point startPoint, List<LineSegment> segments) {
            PathFigure figure = new PathFigure();
            figure.StartPoint = startPoint;
            foreach(LineSegment segment in segments)
                figure.Segments.Add(segment);
            // Closing the figure adds the edge from the last vertex back to the start point, so
            // vertex lists need not repeat their first point.
            figure.IsClosed = true;
            return figure;
        }
        public static PathFigure CreateArrowTriangleFigure(Point startCoordinate, float height) {
            return CreateFigure(DevExpress.ZenmeRix.Platform.Helpers.ShapeHelper.GetArrowTriangleCoordinates(DevExpress.ZenmeRix.Platform.Drawing.Point.ConvertFrom(startCoordinate), height));
        }
        public static PathFigure CreatePointerFigure(Point startCoordinate, float height) {
            return CreateFigure(DevExpress.ZenmeRix.Platform.Helpers.ShapeHelper.GetPointerShapeCoordinates(DevExpress.ZenmeRix.Platform.Drawing.Point.ConvertFrom(startCoordinate), height));
        }
        public static PathFigure CreateSpikeFigure(Point startCoordinate, float sideLength) {
            return CreateFigure(DevExpress.ZenmeRix.Platform.Helpers.ShapeHelper.GetSpikeShapeCoordinates(DevExpress.ZenmeRix.Platform.Drawing.Point.ConvertFrom(startCoordinate), sideLength));
        }
        public static Color SetOpacity(double opacity, Color baseColor) {
            // Scales the existing alpha rather than replacing it: A = 200 with opacity 0.5 gives
            // 100. Color is a struct, so only the returned copy changes.
            baseColor.A = (byte)(baseColor.A * opacity);
            return baseColor;
        }
    }
}
