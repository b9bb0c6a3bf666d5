/*
 * A code view that can paint bold green "..." in its bottom-right corner, on top of each line's
 * normal foreground, to show that code continues below the visible area. DeclarationViewHint turns
 * DrawEllipses on when it trims the code area's height.
 */
using DevExpress.CodeRush.UserControls;

namespace CR_ClickIdentifer
{
    using DevExpress.CodeRush.Core;
    using System.Drawing;


    public class HintCodeView : CodeView
    {
        private const string Dots = "...";
        private const int RightCornerWidth = 20;

        bool _DrawEllipses = false;

        protected override void PaintLineForeground(System.Drawing.Graphics graphics, System.Drawing.Rectangle lineRect, int lineIndex)
        {
            base.PaintLineForeground(graphics, lineRect, lineIndex);

            if (DrawEllipses)
            {
                // The box is 20 pixels wide and one line high at the bottom-right corner. It is
                // filled with an opaque default background first so the dots do not overlap code
                // text, and the dots are drawn a quarter of a line below the box's top.
                RectangleF ellipsesRect = new RectangleF(Width - RightCornerWidth, Height - LineHeight, 
                    RightCornerWidth, LineHeight);

                graphics.FillRectangle(TextPalette.DefaultBackBrush.GetOpaqueBrush(), ellipsesRect);
                using (Brush brushEllipsis = new SolidBrush(Color.Green))
                using (Font fntEllipsis = new Font("Arial", 10, FontStyle.Bold))
                {
                    graphics.DrawString(Dots, fntEllipsis, brushEllipsis, ellipsesRect.X, ellipsesRect.Y + LineHeight / 4);
                }
            }
        }

        public bool DrawEllipses
        {
            get { return _DrawEllipses; }
            set { _DrawEllipses = value; }
        }
    }
}
