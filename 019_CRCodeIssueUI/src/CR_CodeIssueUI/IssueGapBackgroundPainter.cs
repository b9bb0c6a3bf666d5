/*
 * Paints multi-line issues as bands snapped to the gap grid of the painter rectangle. It stores
 * the view's vertical range and background color, which IssueBackgroundPainter reads. DrawIssue
 * skips null and single-line issues. For the rest it takes band offsets from
 * GetGapOffsetsForIssueBackground and fills the full painter width with the issue color blended
 * into the background.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.TextMarkers;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    class IssueGapBackgroundPainter : IssuePainterBase
    {
        private int _ViewStartY;
        private int _ViewStopY;
        private Color _BackgroundColor;

        public int ViewStartY
        {
            get
            {
                return _ViewStartY;
            }
        }

        public int ViewStopY
        {
            get
            {
                return _ViewStopY;
            }
        }

        public Color BackgroundColor
        {
            get
            {
                return _BackgroundColor;
            }
        }

        /// <summary>
        /// The first three values go to the base, which works out the gap geometry. This class only
        /// keeps the view range and the color.
        /// </summary>
        public IssueGapBackgroundPainter(object context, TextView view, TextDocument document, Rectangle rect, int viewStartY, int viewStopY, Color backgroundColor)
            :base (context, view, document, rect)
        {
            _ViewStartY = viewStartY;
            _ViewStopY = viewStopY;
            _BackgroundColor = backgroundColor;
        }

        /// <summary>
        /// Uses the background processor, which draws other types first, then smells, then errors,
        /// so later bands cover earlier ones.
        /// </summary>
        protected override IssuePaintProcessor GetPaintProcessor()
        {
            return new IssueBackgroundPaintProcessor();
        }

        public override void DrawIssue(CodeIssue issue)
        {
            if (issue == null)
                return;
            SourceRange range = issue.Range;
            // An issue whose start and end are on the same line gets no band here.
            if (range.Start.Line == range.End.Line)
                return;
            int start, end;
            GetGapOffsetsForIssueBackground(issue, out start, out end);
            Color issueColor = IssueColors.GetCodeIssueColor(issue);
            // The blend is 0x08 of the issue color into the supplied background color.
            Color outerBackColor = CodeRush.Color.Blend(issueColor, BackgroundColor, 0x08);
            Color innerBackColor = CodeRush.Color.Blend(issueColor, Color.White, 0x10);
            using (Brush outerBack = new SolidBrush(outerBackColor))
            {
                    using (Brush innerBack = new SolidBrush(innerBackColor))
                {
                    // Fills from the gap-aligned start to end across the whole painter width.
                    Graphics.FillRectangle(outerBack, Rectangle.FromLTRB(PainterRect.X, start, PainterRect.X + PainterRect.Width, end));
                }
            }
        }
    }
}
