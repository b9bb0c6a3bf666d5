/*
 * Paints the visible text view's code smells and code issues as full-width horizontal bands. The
 * bands go into the margin rectangle after it is filled with the margin background. Each band runs
 * from the y of its range's start line to the bottom of its end line. Smells are drawn first and
 * issues second, so issues cover smells where they overlap.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    public class GdiViewPainter
    {
        #region Methods (3)
        // Private Methods (2) 

        private static void PaintCodeSmellsInView(Graphics graphics, TextView textView, Rectangle rect)
        {
            // Ranges whose start or end the view cannot map to a point are skipped. The band
            // height adds LineHeight so that the end line itself is covered.
            foreach (CodeSmell smell in CodeRush.Issues.GetCodeSmellsInView(textView))
            {
                Point start;
                Point end;
                if (!textView.GetPoint(smell.Range.Start, out start))
                    continue;
                if (!textView.GetPoint(smell.Range.End, out end))
                    continue;
                using (Brush smellBrush = new SolidBrush(IssueColors.GetSmellColor(smell)))
                    graphics.FillRectangle(smellBrush, Rectangle.FromLTRB(0, start.Y, rect.Width, end.Y + textView.LineHeight));
            }
        }

        private static void PaintCodeIssuesInView(Graphics graphics, TextView textView, Rectangle rect)
        {
            // Issues are drawn in the order GetIssuesInViewByPriority returns them, so where bands
            // overlap the later one covers the earlier.
            foreach (CodeIssue codeIssue in CodeRush.Issues.GetIssuesInViewByPriority(textView))
            {				
                Point start;
                Point end;
                if (!textView.GetPoint(codeIssue.Range.Start, out start))
                    continue;
                if (!textView.GetPoint(codeIssue.Range.End, out end))
                    continue;
                using (Brush issueBrush = new SolidBrush(IssueColors.GetCodeIssueColor(codeIssue)))
                    graphics.FillRectangle(issueBrush, Rectangle.FromLTRB(0, start.Y, rect.Width, end.Y + textView.LineHeight));
            }
        }

        // Public Methods (1) 

        public static void PaintIssues(Graphics graphics, TextView textView, Rectangle rect)
        {
            // The background is cleared first so bands from an earlier paint do not remain.
            using (SolidBrush bkBrush = new SolidBrush(CodeRush.VSSettings.IndicatorMargin.BackgroundColor))
                graphics.FillRectangle(bkBrush, rect);
            PaintCodeSmellsInView(graphics, textView, rect);
            PaintCodeIssuesInView(graphics, textView, rect);
        }
        #endregion Methods 
    }
}
