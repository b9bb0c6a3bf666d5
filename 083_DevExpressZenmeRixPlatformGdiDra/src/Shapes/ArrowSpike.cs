/*
 * Builds a fixed filled shape from the outline ShapeHelper.GetSpikeShapeCoordinates returns for a
 * start point and side length; both properties are read once in the constructor, and the side
 * length is narrowed to float first.
 */
namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Shapes {
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using DevExpress.ZenmeRix.Platform.Drawing;
    using Color = System.Drawing.Color;
    using DevExpress.ZenmeRix.Platform.Helpers;
    using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

    class ArrowSpike : Shape {
        public ArrowSpike(PointProperty startCoordinate, DoubleProperty sideLength, Color fillColor, Color borderColor)
            : base(fillColor, borderColor) {
            CalculateSpike(startCoordinate.Value, (float) sideLength.Value);
        }

        void CalculateSpike(Point startCoordinate, float sideLength) {
            CreatePath(ShapeHelper.GetSpikeShapeCoordinates(startCoordinate, sideLength));
        }
    }

}
