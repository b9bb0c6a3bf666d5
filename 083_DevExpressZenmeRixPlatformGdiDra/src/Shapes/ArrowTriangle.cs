/*
 * Builds a fixed filled shape from the outline ShapeHelper.GetArrowTriangleCoordinates returns for
 * a start point and height; ArrowShape uses it as the arrow's last and faintest piece, and the
 * properties are read only in the constructor.
 */
namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Shapes {
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using DevExpress.ZenmeRix.Platform.Helpers;
    using DevExpress.ZenmeRix.Platform.Drawing;
    using Color = System.Drawing.Color;
    using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

    class ArrowTriangle : Shape {
        public ArrowTriangle(PointProperty startCoordinate, DoubleProperty height, Color fillColor, Color borderColor)
            : base(fillColor, borderColor) {
            CalculateArrowTriangle(startCoordinate.Value, (float) height.Value);
        }

        void CalculateArrowTriangle(Point startCoordinate, float height) {
            CreatePath(ShapeHelper.GetArrowTriangleCoordinates(startCoordinate, height));
        }
    }
}
