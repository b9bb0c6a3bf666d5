/*
 * Draws a header line with one text at the left and one at the right, both in bold 13-point Arial
 * in a muted color and vertically centered. GetDefaultSize measures both strings to get the size
 * the header needs. Layout takes the height from that size and keeps any width a container has
 * already set.
 */
using System;
using System.Drawing;

namespace Refactor_Extractions
{
    /// <summary>
    /// Control for the header of the Extract Method preview hints
    /// </summary>
    public class HintHeaderText : DevExpress.CodeRush.Core.HintObject
    {
        private Color _HeaderTextColor = Color.FromArgb(183, 179, 149);

        private string _LeftText;
        private string _RightText;
        private int _Margin; // Text horz margin
        private int _VertMargin;


        public HintHeaderText(string leftText, string rightText)
		{
            _LeftText = leftText;
            _RightText = rightText;
            _Margin = 2;
            _VertMargin = 2;
		}

        private Font GetFont()
        {
            // Creates a new Font on each call; every caller disposes it with using.
            return new Font("Arial", 13f, FontStyle.Bold);
        }

        public Size GetDefaultSize(Graphics g)
        {
            using (Font thisFont = GetFont())
            {
                Size leftTextSize = Size.Round(g.MeasureString(_LeftText, thisFont));
                Size rightTextSize = Size.Round(g.MeasureString(_RightText, thisFont));

                int maxHeight = Math.Max(rightTextSize.Height, leftTextSize.Height);

                // Three horizontal margins cover the left edge, the gap between the texts and the
                // right edge: widths 40 and 30 with margin 2 give 76, and heights 18 and 20 give
                // 20 + 4 = 24.
                return new Size(rightTextSize.Width + leftTextSize.Width + 3*_Margin, maxHeight + 2 * _VertMargin);
            }
            
        }

		public override void Render(Graphics g)
		{
			StringFormat sfLeft = new StringFormat();
			sfLeft.Alignment = StringAlignment.Near;
			sfLeft.LineAlignment = StringAlignment.Center;

            StringFormat sfRight = new StringFormat();
            sfRight.Alignment = StringAlignment.Far;
            sfRight.LineAlignment = StringAlignment.Center;

            // Inset by the margin on both sides but kept at full height, so both strings sit in
            // the same row.
            Rectangle rctTextBounds = new Rectangle(Bounds.Left + _Margin, Bounds.Top, Bounds.Width - 2*_Margin, Bounds.Height);
          
            using (sfLeft)
            using (sfRight)
            using (Font thisFont = GetFont())
            using (Brush textBrush = new SolidBrush(_HeaderTextColor))
            {
                g.DrawString(_LeftText, thisFont, textBrush, rctTextBounds, sfLeft);
                g.DrawString(_RightText, thisFont, textBrush, rctTextBounds, sfRight);
            }
		}

        public override void Layout(Graphics g)
        {
            base.Layout(g);

            Size sizeText = GetDefaultSize(g);
            Height = sizeText.Height;
            // Width is filled in only when none is set, so a wider width given by a container
            // stays.
            if (Width <= 0)
                Width = sizeText.Width;

        }
    }

}
