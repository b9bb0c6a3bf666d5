/*
 * Draws one project's part of the solution strip: a band coloured by odd/even position, spanning
 * the project's files, followed by each file drawn through FilePainter. The position and file list
 * come from the ProjectPainter base: StartingIndex, NumFiles and Files.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class GdiProjectPainter :  ProjectPainter
    {
        public GdiProjectPainter(int startingIndex, ProjectElement projectElement)
            : base(startingIndex, projectElement)
        {
        }

        /// <summary>
        /// Negative file widths are treated as 0. The band sits at fixed y 6 to 10. Its x is
        /// floor(StartingIndex × fileWidth) and its width is ceil(NumFiles × fileWidth), so with
        /// fileWidth 2.5, StartingIndex 3 and NumFiles 4 it starts at 7 and is 10 wide.
        /// </summary>
        public void Paint(Graphics graphics, Rectangle rect, double fileWidth, bool isOdd)
        {
            if(fileWidth < 0)
                fileWidth = 0;
            Color oddBack = Color.FromArgb(199, 226, 249);
            Color evenBack = Color.FromArgb(146, 195, 238);
            Color oddBorder = Color.FromArgb(149, 199, 243);
            Color evenBorder = Color.FromArgb(102, 169, 228);
            Color shadow = Color.FromArgb(126, 183, 232);
            Color back;
            Color border;
            if (isOdd)
            {
                back = oddBack;
                border = oddBorder;
            }
            else
            {
                back = evenBack;
                border = evenBorder;
            }

            Brush backColorBrush = new SolidBrush(back);
            Pen borderPen = new Pen(border);

            int width = (int)Math.Ceiling(NumFiles * fileWidth);
            double realX = StartingIndex * fileWidth;
            int x = (int)Math.Floor(realX);
            Rectangle rectNorm = new Rectangle(x, 6, width, 4);

            graphics.FillRectangle(backColorBrush, rectNorm);
            backColorBrush.Dispose();

            int oldx = x;
            int newx = x + width;

            // A border line runs across the top of the band.
            graphics.DrawLine(borderPen, oldx, 6, newx, 6);
            borderPen.Dispose();

            Pen shadowPen = new Pen(shadow);
            // A shadow line runs down the band's right end.
            graphics.DrawLine(shadowPen, newx, 6, newx, 10);
            shadowPen.Dispose();

            FilePainter filePainter = new FilePainter();
            int height = 5;
            // File blocks are at least one pixel wide and are placed by rounding. Math.Round
            // rounds halves to even, so with fileWidth 2.5 the width is 2 and the first file at
            // 7.5 lands on x 8.
            int filePainterWidth = (int)Math.Max(1, Math.Round(fileWidth));
            for (int i = 0; i < Files.Count; i++)
            {
                int filePainterX = (int)Math.Round(i * fileWidth + realX);
                Rectangle fileRect = new Rectangle(filePainterX, 0, filePainterWidth, height);
                filePainter.Paint(graphics, fileRect, Files[i]);
            }
        }
    }
}
