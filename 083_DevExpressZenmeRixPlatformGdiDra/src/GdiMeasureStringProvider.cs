/*
 * Measures how large a string will render in GDI+ for a given font. It uses a Graphics created
 * from one private Control held for the provider's lifetime. Measuring happens only when the
 * context type's name begins with "Gdi", and only for non-empty text and font names; otherwise the
 * result is Size.Zero. Only Bold and Italic carry over to the GDI font. The display-format path
 * measures with a typographic format so the result matches DrawStringAction drawn with
 * useDisplayFormat.
 */
using System;
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing
{
    class GdiMeasureStringProvider : IMeasureStringProvider
    {
        /// <summary>
        /// Created once and never shown; each call takes a fresh Graphics from it and disposes that
        /// Graphics when the call ends.
        /// </summary>
        private Control _Control = new Control();
        public DevExpress.ZenmeRix.Platform.Drawing.Size MeasureString<T>(T context, string text, string fontName, double fontSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle fontStyle, bool useDisplayFormat)
        {
            // The test uses the compile-time type argument, not the value. For example, T =
            // GdiDrawingSurfaceContext is measured even if context is null.
            string contextTypeName = typeof(T).Name;
            if (!contextTypeName.StartsWith("Gdi"))
                return DevExpress.ZenmeRix.Platform.Drawing.Size.Zero;
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(fontName))
                return DevExpress.ZenmeRix.Platform.Drawing.Size.Zero;
            using (Graphics g = _Control.CreateGraphics())
            {
                // Underline and strikeout flags in fontStyle are dropped, so they do not affect
                // the measured size.
                System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
                if (fontStyle.HasFlag(DevExpress.ZenmeRix.Platform.Drawing.FontStyle.Italic))
                    style |= System.Drawing.FontStyle.Italic;
                if (fontStyle.HasFlag(DevExpress.ZenmeRix.Platform.Drawing.FontStyle.Bold))
                    style |= System.Drawing.FontStyle.Bold;
                SizeF sizeF;
                using (Font font = new Font(fontName, (float)fontSize, style))
                {
                    if (!useDisplayFormat)
                        sizeF = g.MeasureString(text, font);
                    else
                        using (StringFormat strFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
                        {
                            strFormat.Trimming = StringTrimming.EllipsisCharacter;
                            // A width of 0 sets no wrapping bound, so the text is measured as laid
                            // out without a width limit.
                            sizeF = g.MeasureString(text, font, 0, strFormat);
                        }
                }
                // Width and height come back as doubles; no rounding is applied.
                return new DevExpress.ZenmeRix.Platform.Drawing.Size(sizeF.Width, sizeF.Height);
            }
        }
    }
}
