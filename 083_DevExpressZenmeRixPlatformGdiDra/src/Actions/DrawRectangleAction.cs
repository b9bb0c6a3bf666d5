/*
 * Draws an axis-aligned rectangle on a GDI+ Graphics, with an optional solid or two-colour
 * gradient fill and an optional outline, and reports its bounds padded by the pen thickness. Every
 * constructor chains into the seven-argument one. The single-fill-colour overloads pass the same
 * property as both start and end, so Draw picks a solid brush. Draw fills first and strokes
 * second, so the outline lies over the fill edge. CornerRadius is assigned separately after
 * construction; when it is set, the outline is built from straight edges and diagonal corner cuts.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
    class DrawRectangleAction : DrawingAction {
        /// <summary>
        /// Start and end colours of the fill; a gradient is used only when both are set and the !=
        /// test reports them as different.
        /// </summary>
        private ColorProperty _StartFillColor;
        private ColorProperty _EndFillColor;
        private ColorProperty _PenColor;
        private DoubleProperty _PenThickness;
        private DoubleProperty _PenOpacity;
        private DoubleProperty _FillOpacity;
        /// <summary>
        /// Not set by any constructor; it stays null unless the CornerRadius property is assigned,
        /// and null means square corners.
        /// </summary>
        private DoubleProperty _CornerRadius;
        private Rect _Rect;


        /// <summary>
        /// A null pen colour means no outline is drawn. A null start colour means no fill. A null
        /// fill opacity selects the GdiUtils brush overloads without opacity. Pen opacity and
        /// thickness go to CreateGdiPen as given.
        /// </summary>
        public DrawRectangleAction(ColorProperty startFillColor, ColorProperty endFillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, Rect rect) {
            this._StartFillColor = startFillColor;
            this._EndFillColor = endFillColor;
            this._PenColor = penColor;
            this._Rect = rect;
            this._PenOpacity = penOpacity;
            this._FillOpacity = fillOpacity;
            this._PenThickness = penThickness;
        }

        /// <summary>
        /// Opacity and thickness are left null, and one colour serves as both ends, so the fill is
        /// solid.
        /// </summary>
        public DrawRectangleAction(ColorProperty fillColor, ColorProperty penColor, Rect rect)
            : this(fillColor, fillColor, null, penColor, null, null, rect) {
        }
        public DrawRectangleAction(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, Rect rect)
            : this(fillColor, fillColor, fillOpacity, penColor, penOpacity, penThickness, rect) {
        }
        /// <summary>
        /// Two different colours give a gradient fill across the rectangle without opacity; equal
        /// ones fall back to a solid fill.
        /// </summary>
        public DrawRectangleAction(ColorProperty startFillColor, ColorProperty endFillColor, ColorProperty penColor, Rect rect)
            : this(startFillColor, endFillColor, null, penColor, null, null, rect) {
        }

        public override void Draw(Graphics g) {

            Pen pen = (_PenColor != null) ? GdiUtils.CreateGdiPen(_PenColor, _PenOpacity, _PenThickness) : null;
            Brush brush = null;

            // Gradient branch. For example, the three-argument constructor with a red fill stores
            // the same property twice, so this test fails and the solid-brush branches below run.
            if ((_StartFillColor != null) && (_EndFillColor != null) && (_EndFillColor != _StartFillColor)) {
                if (_FillOpacity != null)
                    brush = GdiUtils.CreateGdiGradientBrush(_Rect, _StartFillColor.Value, _EndFillColor.Value, _FillOpacity.Value);
                else
                    brush = GdiUtils.CreateGdiGradientBrush(_Rect, _StartFillColor.Value, _EndFillColor.Value);
            } else if ((_StartFillColor != null) && (_FillOpacity != null))
                brush = GdiUtils.CreateGdiSolidBrush(_StartFillColor.Value, _FillOpacity.Value);
            else if (_StartFillColor != null)
                brush = GdiUtils.CreateGdiSolidBrush(_StartFillColor.Value);

            // The brush is disposed by the using block; when neither fill colour is set, brush
            // stays null and the fill step is skipped.
            if (brush != null) {
                using (brush) {
                    // Coordinates are truncated to int, so X = 10.7 fills from pixel 10.
                    g.FillRectangle(brush, (int)_Rect.X, (int)_Rect.Y, (int)_Rect.Width, (int)_Rect.Height);
                }
            }

            if (pen != null) {
                // Without a corner radius the outline is one DrawRectangle call; either branch
                // disposes the pen through its using block.
                if (_CornerRadius == null)
                    using (pen) {
                        g.DrawRectangle(pen, (int)_Rect.X, (int)_Rect.Y, (int)_Rect.Width, (int)_Rect.Height);
                    }
                else {
                    // rad is the length of each corner cut along both sides. The straight edges
                    // start at rad + 1, one pixel past where the cut ends. For example, Left = 10
                    // and radius 3 give a top-left cut from (10, Top+3) to (13, Top) and a top
                    // edge starting at x = 14.
                    int rad = (int)_CornerRadius.Value;
                    int rad2 = (int)_CornerRadius.Value + 1;
                    using (pen) {
                        // Прямые линии
                        g.DrawLine(pen, new System.Drawing.Point((int)_Rect.Left + rad2, (int)_Rect.Top), new System.Drawing.Point((int)_Rect.Right - rad2, (int)_Rect.Top));
                        g.DrawLine(pen, new System.Drawing.Point((int)_Rect.Left + rad2, (int)_Rect.Bottom), new System.Drawing.Point((int)_Rect.Right - rad2, (int)_Rect.Bottom));
                        g.DrawLine(pen, new System.Drawing.Point((int)_Rect.Left, (int)_Rect.Top + rad2), new System.Drawing.Point((int)_Rect.Left, (int)_Rect.Bottom - rad2));
                        g.DrawLine(pen, new System.Drawing.Point((int)_Rect.Right, (int)_Rect.Top + rad2), new System.Drawing.Point((int)_Rect.Right, (int)_Rect.Bottom - rad2));
                        // Скосы углов
                        g.DrawLine(pen, new System.Drawing.Point((int)_Rect.Left, (int)_Rect.Top + rad), new System.Drawing.Point((int)_Rect.Left + rad, (int)_Rect.Top));//top left
                        g.DrawLine(pen, new System.Drawing.Point((int)_Rect.Right - rad, (int)_Rect.Top), new System.Drawing.Point((int)_Rect.Right, (int)_Rect.Top + rad));//top right

                        g.DrawLine(pen, new System.Drawing.Point((int)_Rect.Left, (int)_Rect.Bottom - rad), new System.Drawing.Point((int)_Rect.Left + rad, (int)_Rect.Bottom));//bottom left
                        g.DrawLine(pen, new System.Drawing.Point((int)_Rect.Right - rad, (int)_Rect.Bottom), new System.Drawing.Point((int)_Rect.Right, (int)_Rect.Bottom - rad));//bottom right
                    }
                }
            }
        }

        /// <summary>
        /// Grows the rectangle by the pen thickness (1 when none is set) on every side. For
        /// example, Rect(10, 20, 100, 50) with thickness 2 gives (8, 18, 104, 54). Width and height
        /// are truncated to int before the padding is added.
        /// </summary>
        public override Rect GetBounds(DevExpress.ZenmeRix.Platform.Drawing.Size size) {
            double p = 1.0;
            if (_PenThickness != null)
                p = _PenThickness.Value;
            DevExpress.ZenmeRix.Platform.Drawing.Point pt = _Rect.Location.Offset(-p, -p);
            return new Rect(pt.X, pt.Y, (int)_Rect.Width + p * 2, (int)_Rect.Height + p * 2);
        }

        /// <summary>
        /// Lets code in the same assembly turn on chamfered corners after construction; Draw reads
        /// it only when a pen exists.
        /// </summary>
        internal DoubleProperty CornerRadius {
            get {
                return _CornerRadius;
            }
            set {
                _CornerRadius = value;
            }
        }
    }
}
