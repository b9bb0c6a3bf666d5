/*
 * Extension methods on WPF Point that return a new point shifted along X, Y or both by the given
 * offsets. The input point is left as it was, since Point is a struct passed by value. MoveLeft
 * subtracts its offset and the others add, so a negative offset reverses the direction.
 */
using System.Windows;

namespace DevExpress.CodeRush.VisualizePlugins {
    internal static class PointExtensions {
        public static Point MoveRight(this Point point, double xOffset) {
            return new Point(point.X + xOffset, point.Y);
        }
        public static Point MoveLeft(this Point point, double xOffset) {
            return new Point(point.X - xOffset, point.Y);
        }
        public static Point MoveDown(this Point point, double yOffset) {
            return new Point(point.X, point.Y + yOffset);
        }
        public static Point Move(this Point point, double xOffset, double yOffset) {
            return new Point(point.X + xOffset, point.Y + yOffset);
        }
    }
}
