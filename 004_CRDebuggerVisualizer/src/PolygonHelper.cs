using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer
{
    /// <summary>Turns and moves the points of a polygon (the painters' arrow caps).</summary>
    internal static class PolygonHelper
    {
        /// <summary>Each point turned about the origin by the angle, in radians.</summary>
        public static List<Point> RotatePolygon(List<Point> points, double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            List<Point> result = new List<Point>(points.Count);
            foreach (Point point in points)
                result.Add(new Point(point.X * cos - point.Y * sin, point.X * sin + point.Y * cos));
            return result;
        }
        /// <summary>Each point moved by x and y.</summary>
        public static List<Point> TranslatePolygon(List<Point> points, double x, double y)
        {
            List<Point> result = new List<Point>(points.Count);
            foreach (Point point in points)
                result.Add(new Point(point.X + x, point.Y + y));
            return result;
        }
    }
}
