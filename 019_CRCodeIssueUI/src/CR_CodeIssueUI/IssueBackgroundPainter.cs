/*
 * Paints each issue as a background band whose top and bottom are its start and end lines times
 * YScale, widened by one pixel on each side. Parts of the band above ViewStartY or below ViewStopY
 * are filled with the issue color blended into BackgroundColor at 0x08. The part inside that range
 * is filled with the issue color blended with white at 0x10. The background paint processor hands
 * issues over by type, errors last, so error bands end up on top.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.TextMarkers;

namespace CR_CodeIssueUI
{
    class IssueBackgroundPainter : IssueGapBackgroundPainter
    {
        /// <summary>
        /// The Graphics goes to the base as its object context, so the base's Graphics property
        /// returns it.
        /// </summary>
        public IssueBackgroundPainter(Graphics graphics, TextView view, TextDocument document, Rectangle rect, int viewStartY, int viewStopY, Color backgroundColor)
            :base (graphics, view, document, rect, viewStartY, viewStopY, backgroundColor)
        {
        }

        protected override IssuePaintProcessor GetPaintProcessor()
        {
            return new IssueBackgroundPaintProcessor();
        }
        public override void DrawIssue(CodeIssue issue)
        {
            var rect = PainterRect;
            var range = issue.Range;
            int width = rect.Width;
            int startY = (int)Math.Round(range.Start.Line * YScale) - 1;
            int endY = (int)Math.Round(range.End.Line * YScale) + 1;
            Color issueColor = IssueColors.GetCodeIssueColor(issue);
            // The whole band lies outside the view range, so only the 0x08 blend is painted.
            if ((endY < ViewStartY) || (startY > ViewStopY))
            { // issue is outside of the view
                using (Brush bg = new SolidBrush(CodeRush.Color.Blend(issueColor, BackgroundColor, 0x08)))
                {
                    Graphics.FillRectangle(bg, Rectangle.FromLTRB(rect.X, startY, rect.X + width, endY));
                }
            }
            else // Paint issue in current view
            {
                // These two fills paint only the pieces sticking out past the view. The
                // overlapping middle is painted afterwards, so each pixel is filled once.
                if (startY < ViewStartY)
                { // issue starts outside of the view
                    // so paint outer light part without overlay part
                    using (Brush bg = new SolidBrush(CodeRush.Color.Blend(issueColor, BackgroundColor, 0x08)))
                    {
                        Graphics.FillRectangle(bg, Rectangle.FromLTRB(rect.X, startY, rect.X + width, ViewStartY));
                    }
                }
                if (endY > ViewStopY)
                { // issue ends outside of the view
                    // so paint outer light part without overlay part
                    using (Brush bg = new SolidBrush(CodeRush.Color.Blend(issueColor, BackgroundColor, 0x08)))
                    {
                        Graphics.FillRectangle(bg, Rectangle.FromLTRB(rect.X, ViewStopY, rect.X + width, endY));
                    }
                }
                // now paint overlay part
                if (startY < ViewStartY)
                {
                    // The band is clamped to the view range. For example, startY 5, endY 40 and
                    // ViewStartY 20 give an outer fill over 5–20 and an inner fill over 20–40.
                    startY = ViewStartY;
                }
                if (endY > ViewStopY)
                {
                    endY = ViewStopY;
                }
                using (Brush bg = new SolidBrush(CodeRush.Color.Blend(issueColor, Color.White, 0x10)))
                {
                    Graphics.FillRectangle(bg, Rectangle.FromLTRB(rect.X, startY, rect.X + width, endY));
                }
            }
        }
    }
}
