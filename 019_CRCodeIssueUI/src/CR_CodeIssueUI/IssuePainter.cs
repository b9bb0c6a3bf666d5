/*
 * Draws each issue as a two-pixel mark at the midpoint of its line range. The midpoint is scaled
 * by YScale and offset by PainterRect.Y. The mark spans the painter width with 2 pixels inset on
 * each side.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.TextMarkers;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    class IssuePainter : IssuePainterBase
    {
        public IssuePainter(object context, TextView view, TextDocument document, Rectangle rect)
            :base(context, view, document, rect)
        {
        }
        public override void DrawIssue(CodeIssue issue)
        {
            if (issue == null)
                return;
            var rect = PainterRect;
            var range = issue.Range;
            int width = rect.Width;
            int issueBorderPos = (int)Math.Round((range.Start.Line + range.End.Line) * YScale / 2.0) + rect.Y;
            int startY = issueBorderPos - 1;
            // Only the top is clamped to zero. endY stays one pixel below the mark.
            if (startY < 0)
                startY = 0;
            int endY = issueBorderPos + 1;
            using (Brush fillBrush = new SolidBrush(IssueColors.GetCodeIssueColor(issue)))
            {
                Graphics.FillRectangle(fillBrush, Rectangle.FromLTRB(rect.X + 2, startY, rect.X + width - 2, endY));
            }
        }
    }
}
