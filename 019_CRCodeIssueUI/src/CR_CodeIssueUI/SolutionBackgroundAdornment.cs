/*
 * Paints a plain rectangle the size of the margin, filled and bordered with the indicator margin's
 * background colour. The size is taken from the margin once, in the constructor. Render places
 * that size at the geometry's start corner and converts the System.Drawing rectangle and colours
 * to the platform drawing types before drawing.
 */
using System;
using System.Drawing;
using System.Text;

using DevExpress.CodeRush.Core;

using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Margins;

using DevExpress.ZenmeRix.Platform;

namespace CR_CodeIssueUI
{
    public class SolutionBackgroundAdornment : VisualObjectAdornment
    {
        private IComplexMarginPart _Margin = null;
        private Size _Size;

        /// <summary>
        /// The margin size is captured here only, and the same value is exposed through Size.
        /// </summary>
        public SolutionBackgroundAdornment(string feature, IElementFrame binding, IComplexMarginPart margin) : base(feature, binding)
        {
            _Margin = margin;
            int width = margin.Size.Width;
            int height = margin.Size.Height;
            _Size = new Size(width, height);
        }

        /// <summary>
        /// Returns without drawing when no surface is given.
        /// </summary>
        private void DrawBackground(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context, Rectangle rect, Color borderColor, Color bgColor)
        {
            if (context == null)
                return;

            DevExpress.ZenmeRix.Platform.Drawing.Rect drawRect = (DevExpress.ZenmeRix.Platform.Drawing.Rect)PlatformEngine.Convert<Rectangle>(rect);
            DevExpress.ZenmeRix.Platform.Drawing.Color borderPColor = (DevExpress.ZenmeRix.Platform.Drawing.Color)PlatformEngine.Convert<Color>(borderColor);
            DevExpress.ZenmeRix.Platform.Drawing.Color bgPColor = (DevExpress.ZenmeRix.Platform.Drawing.Color)PlatformEngine.Convert<Color>(bgColor);

            context.DrawRectangle(bgPColor, borderPColor, drawRect);
        }

        public override void Render(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context)
        {
            DevExpress.ZenmeRix.Adornments.ElementFrameGeometry geometry = CalculateGeometry();
            geometry = geometry.ToLocation();
            if (context == null || geometry == null) return;
            DevExpress.ZenmeRix.Platform.Drawing.Rect drawRect = geometry.StartRect;

            Size size = _Size;
            // Only the start corner of the geometry is used, and the int casts truncate fractional
            // coordinates; for example, a left edge of 3.7 becomes 3.
            Rectangle paintRectangle = new Rectangle((int)drawRect.Left, (int)drawRect.Top, size.Width, size.Height);

            // Border and fill are given the same colour, so no border line stands out from the
            // fill.
            DrawBackground(context, paintRectangle,
                CodeRush.VSSettings.IndicatorMargin.BackgroundColor, CodeRush.VSSettings.IndicatorMargin.BackgroundColor);
        }

        public Size Size
        {
            get { return _Size; }
        }
    }
}
