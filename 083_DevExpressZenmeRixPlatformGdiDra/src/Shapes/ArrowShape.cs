/*
 * Assembles an arrow from four shapes laid out along the x-axis from the start point: a spike, two
 * pointers and a final triangle, each later group fainter than the one before. All four are then
 * rotated together about the start point.
 */
namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Shapes {
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using DevExpress.ZenmeRix.Platform.Drawing;
    using Color = System.Drawing.Color;
    using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

    class ArrowShape : ShapeCollection {
        public ArrowShape(PointProperty startCoordinate, DoubleProperty sideLength,
            double angle, Color fillColor, Color borderColor, double fillOpacity, double borderOpacity) {
            fillColor = ColorHelper.SetOpacity(fillOpacity, fillColor);
            borderColor = ColorHelper.SetOpacity(borderOpacity, borderColor);
            Add(new ArrowSpike(startCoordinate, sideLength, fillColor, borderColor));
            double xB = startCoordinate.X;
            double yB = startCoordinate.Y;
            double a = sideLength.Value;
            // aOver3 holds two thirds of the side length; with a = 30 it is 20, which places the
            // pointers at xB + 50 and xB + 70 and the triangle at xB + 90, each 20 high.
            double aOver3 = (a * 2) / 3.0;
            Point A = new Point(new Coordinate(xB + a + aOver3), new Coordinate(yB));
            DoubleProperty pointerHeight = new DoubleProperty(aOver3);
            // Each ReduceOpacity halves alpha, so with full opacity the spike has alpha 255, the
            // pointers 127 and the triangle 63.
            fillColor = ColorHelper.ReduceOpacity(fillColor);
            borderColor = ColorHelper.ReduceOpacity(borderColor);
            Add(new ArrowPointer(new PointProperty(A), pointerHeight, fillColor, borderColor));
            A = new Point(new Coordinate(xB + a + 2 * aOver3), new Coordinate(yB));
            Add(new ArrowPointer(new PointProperty(A), pointerHeight, fillColor, borderColor));
            A = new Point(new Coordinate(xB + a + 3 * aOver3), new Coordinate(yB));
            fillColor = ColorHelper.ReduceOpacity(fillColor);
            borderColor = ColorHelper.ReduceOpacity(borderColor);
            Add(new ArrowTriangle(new PointProperty(A), pointerHeight, fillColor, borderColor));

            // The angle is in degrees, as Matrix.RotateAt expects, and the rotation is about the
            // spike's start point (xB, yB).
            Rotate((float) angle, new PointF((float) xB, (float) yB));
        }

        public void Rotate(float angle, PointF startPoint) {
            // The matrix is disposed as soon as Transform returns, so it must be applied there
            // rather than kept.
            using(Matrix rotateMatrix = new Matrix()) {
                rotateMatrix.RotateAt(angle, startPoint);
                Transform(rotateMatrix);
            }
        }
    }
}
