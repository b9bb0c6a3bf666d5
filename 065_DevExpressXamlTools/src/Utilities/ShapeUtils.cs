/*
 * Recognizes a four-point outline whose edges are all horizontal or vertical and returns its
 * bounding Rect, or Rect.Empty otherwise. SimplifyPolygonsInternal uses this to choose between
 * emitting a Rectangle and emitting a Polygon.
 */
using System.Windows;
using System.Windows.Media;

namespace DevExpress.XamlTools.Utilities
{
    internal class ShapeUtils
    {
        public static Rect GetRectangle(PointCollection points)
        {
            //// Check if points collection is rectangle
            bool isRect = true;
            if (points.Count != 4)
                return Rect.Empty;

            // Each consecutive edge must keep X or Y exactly equal, so tiny floating-point
            // differences reject the outline.
            for (int i = 0; i < points.Count - 1; i++)
            {
                Point point1 = points[i];
                Point point2 = points[i + 1];
                if (point1.X != point2.X && point1.Y != point2.Y)
                {
                    isRect = false;
                    break;
                }
            }

            // The closing edge from the last point back to the first is checked the same way.
            if(points[3].X != points[0].X)
            {
                if (points[3].Y != points[0].Y)
                    isRect = false;
            }

            if (!isRect)
                return Rect.Empty;

            // Bounds come from the extreme coordinates. Four points on one line still pass the
            // checks and yield a zero-width or zero-height Rect.
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;

            foreach (Point point in points)
            {
                if (minX > point.X)
                    minX = point.X;

                if (maxX < point.X)
                    maxX = point.X;

                if (minY > point.Y)
                    minY = point.Y;

                if (maxY < point.Y)
                    maxY = point.Y;
            }

            return new Rect(new Point(minX, minY), new Point(maxX, maxY));
        }
    }
}
