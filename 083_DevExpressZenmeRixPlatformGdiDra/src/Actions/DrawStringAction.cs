/*
 * Draws text in a named font, size, style and colour on a GDI+ Graphics, either at a point or
 * inside a rectangle. The point constructors wrap the point in a zero-size Rect, and Draw uses
 * that zero size to choose the point overload of DrawString. When useDisplayFormat is set, Draw
 * lays text out with a copy of the generic typographic format. Otherwise it uses a default
 * StringFormat whose trimming depends on wrapText. All constructors chain to the eight-argument
 * one, defaulting to Regular style, no display format and no wrapping.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
    class DrawStringAction : DrawingAction {
        private string _Text;
        private float _EmSize;
        private DevExpress.ZenmeRix.Platform.Drawing.FontStyle _Style;
        private string _FontName;
        private ColorProperty _ForegroundColor;
        private Rect _Rect;
        private bool _UseDisplayFormat;
        private bool _WrapText;

        /// <summary>
        /// Point placement with Regular style.
        /// </summary>
        public DrawStringAction(string text, string fontName, float emSize, ColorProperty foregroundColor, DevExpress.ZenmeRix.Platform.Drawing.Point point)
            : this(text, fontName, emSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle.Regular, foregroundColor, point) {
        }
        /// <summary>
        /// A zero-size Rect is the marker Draw uses to lay text out from this point instead of
        /// inside a box.
        /// </summary>
        public DrawStringAction(string text, string fontName, float emSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle style, ColorProperty foregroundColor, DevExpress.ZenmeRix.Platform.Drawing.Point point)
            : this(text, fontName, emSize, style, foregroundColor, new Rect(point, DevExpress.ZenmeRix.Platform.Drawing.Size.Zero)) {
        }
        public DrawStringAction(string text, string fontName, float emSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle style, ColorProperty foregroundColor, DevExpress.ZenmeRix.Platform.Drawing.Point point, bool useDisplayFormat)
             : this(text, fontName, emSize, style, foregroundColor, new Rect(point, DevExpress.ZenmeRix.Platform.Drawing.Size.Zero), useDisplayFormat) {
        }
        public DrawStringAction(string text, string fontName, float emSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle style, ColorProperty foregroundColor, Rect rect)
            : this(text, fontName, emSize, style, foregroundColor, rect, false) { }

        public DrawStringAction(string text, string fontName, float emSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle style, ColorProperty foregroundColor, Rect rect, bool useDisplayFormat)
            : this(text, fontName, emSize, style, foregroundColor, rect, useDisplayFormat, false) {

        }
        /// <summary>
        /// foregroundColor must not be null, because Draw reads its Value unconditionally.
        /// </summary>
        public DrawStringAction(string text, string fontName, float emSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle style, ColorProperty foregroundColor, Rect rect, bool useDisplayFormat, bool wrapText) {
            this._Text = text;
            this._FontName = fontName;
            this._ForegroundColor = foregroundColor;
            this._Rect = rect;
            this._EmSize = emSize;
            this._Style = style;
            this._UseDisplayFormat = useDisplayFormat;
            this._WrapText = wrapText;
        }

        public override void Draw(Graphics g) {
            using (Brush fontBrush = GdiUtils.CreateGdiSolidBrush(_ForegroundColor.Value)) {
                // The cast keeps the numeric enum value, so each platform style flag must share
                // its number with the matching System.Drawing flag.
                using (Font font = new Font(_FontName, _EmSize, (System.Drawing.FontStyle)_Style)) {
                    // Zero size means point placement, so the text is drawn from the top-left
                    // location with no layout box.
                    if (_Rect.Size.IsZero) {
                        PointF pt = GdiUtils.ToGdiPointF(_Rect.Location);
                        if (_UseDisplayFormat) {
                            // The cloned format is owned here and disposed by the using block
                            // after the single DrawString call.
                            using (StringFormat strFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
                                g.DrawString(_Text, font, fontBrush, pt, strFormat);
                        }
                        else {
                            using (StringFormat strFormat = new StringFormat()) {
                                // Without wrapText, overflowing text is trimmed at a character
                                // boundary; with it, no trimming is applied.
                                if (!_WrapText) strFormat.Trimming = StringTrimming.Character;
                                else strFormat.Trimming = StringTrimming.None;
                                g.DrawString(_Text, font, fontBrush, pt, strFormat);
                            }
                        }
                    }
                    else {
                        // A non-zero size lays the text out inside the converted rectangle, using
                        // the same format choices as the point branch.
                        RectangleF rect = GdiUtils.ToGdiRectangle(_Rect);
                        if (_UseDisplayFormat) {
                            using (StringFormat strFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
                                g.DrawString(_Text, font, fontBrush, rect, strFormat);
                        }
                        else {
                            using (StringFormat strFormat = new StringFormat()) {
                                if (!_WrapText) strFormat.Trimming = StringTrimming.Character;
                                else strFormat.Trimming = StringTrimming.None;
                                g.DrawString(_Text, font, fontBrush, rect, strFormat);
                            }
                        }
                    }
                }
            }
        }
    }
}
