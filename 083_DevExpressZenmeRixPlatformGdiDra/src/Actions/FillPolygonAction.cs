/*
 * Fills a polygon through the stored points with a solid colour, with anti-aliasing on. The
 * smoothing mode is restored in finally even if the fill throws.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
    class FillPolygonAction : PointsDrawingAction {
        private ColorProperty _FillColor;

        public FillPolygonAction(ColorProperty fillColor, IEnumerable<DevExpress.ZenmeRix.Platform.Drawing.Point> points)
            : base(points) {
            this._FillColor = fillColor;
        }

        public override void Draw(System.Drawing.Graphics g) {
            AntiAlias(g);
            try {
                using (Brush brush = GdiUtils.CreateGdiSolidBrush(_FillColor.Value)) {
                    PointF[] points = GdiUtils.ToGdiPointsF(Points);
                    // GDI+ closes the shape from the last point back to the first, so the first
                    // point need not be repeated.
                    g.FillPolygon(brush, points);
                }
            } finally {
                RestoreSmoothingMode(g);
            }
        }
    }
}
