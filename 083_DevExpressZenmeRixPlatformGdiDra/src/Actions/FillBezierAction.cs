/*
 * Fills the region bounded by a chain of cubic Bezier segments with a solid colour at a given
 * opacity, with anti-aliasing on. The finally block restores the smoothing mode even if drawing
 * throws. Both the colour and the opacity property must be set, since their Values are read
 * directly.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
    class FillBezierAction : PointsDrawingAction {
        private ColorProperty _FillColor;
        private DoubleProperty _FillOpacity;

        public FillBezierAction(ColorProperty fillColor, DoubleProperty fillOpacity, IEnumerable<DevExpress.ZenmeRix.Platform.Drawing.Point> points)
            : base(points) {
            this._FillColor = fillColor;
            this._FillOpacity = fillOpacity;
        }

        public override void Draw(System.Drawing.Graphics g) {
            AntiAlias(g);
            try {
                using (Brush brush = GdiUtils.CreateGdiSolidBrush(_FillColor.Value, _FillOpacity.Value)) {
                    PointF[] points = GdiUtils.ToGdiPointsF(Points);
                    using (GraphicsPath path = new GraphicsPath()) {
                        // GDI+ requires 3n + 1 points here: a start point plus three per segment,
                        // so 4 points give one curve and 7 give two.
                        path.AddBeziers(points);
                        g.FillPath(brush, path);
                    }
                }
            } finally {
                RestoreSmoothingMode(g);
            }
        }
    }
}
