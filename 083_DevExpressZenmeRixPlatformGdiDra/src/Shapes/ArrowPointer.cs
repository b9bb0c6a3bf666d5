/*
 * Builds a fixed filled shape from the outline ShapeHelper.GetPointerShapeCoordinates returns for
 * a start point and height; the properties are read only in the constructor, and the resulting
 * path is closed and needs at least three points.
 */
namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Shapes {
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using DevExpress.ZenmeRix.Platform.Drawing;
    using Color = System.Drawing.Color;
    using DevExpress.ZenmeRix.Platform.Helpers;
    using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

    class ArrowPointer : Shape {
        public ArrowPointer(PointProperty startCoordinate, DoubleProperty height, Color fillColor, Color borderColor)
            : base(fillColor, borderColor) {
            CalculateArrowPointer(startCoordinate.Value, (float) height.Value);
        }

        void CalculateArrowPointer(Point startCoordinate, float height) {
            CreatePath(ShapeHelper.GetPointerShapeCoordinates(startCoordinate, height));
        }
    }
}
