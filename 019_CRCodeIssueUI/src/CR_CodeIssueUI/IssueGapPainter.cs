/*
 * Draws each issue as a two-pixel horizontal mark at the middle of its gap band, in the issue's
 * own color. The first constructor takes the document from view.TextDocument.
 */
using System.Drawing;
using DevExpress.CodeRush.TextMarkers;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    class IssueGapPainter : IssuePainterBase
    {
        public IssueGapPainter(Graphics graphics, TextView view, Rectangle rect)
            :base(graphics, view, view.TextDocument, rect)
        {
        }

        public IssueGapPainter(Graphics graphics, TextView view, TextDocument document, Rectangle rect)
            : base(graphics, view, document, rect)
        {
        }

        public override void DrawIssue(CodeIssue issue)
        {
            if (issue == null)
                return;
            int gapMiddle = GetMiddleGapOffsetsForIssue(issue);
            using (Brush back = new SolidBrush(IssueColors.GetCodeIssueColor(issue)))
            {
                // The mark is inset 3 pixels on the left and 2 on the right. For gapMiddle 30 it
                // covers rows 29 and 30, because FromLTRB's bottom edge is exclusive.
                Graphics.FillRectangle(back, Rectangle.FromLTRB(PainterRect.X + 3, gapMiddle - 1, PainterRect.X + PainterRect.Width - 2, gapMiddle + 1));
            }
        }
    }
}
