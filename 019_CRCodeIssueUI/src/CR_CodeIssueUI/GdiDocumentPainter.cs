/*
 * Paints an overview of one document's code issues into a GDI+ rectangle, scaling the document's
 * whole scrollable line range onto the rectangle's height. The public PaintIssues variants differ
 * only in the option flags they pass to the private PaintIssues. That method draws in a fixed
 * order: background, the visible-lines band and outline, the background issue painter, then the
 * foreground issue painter. The two painters are chosen from the Simple or Gap flag. GetYScale and
 * GetIssueVertOffset expose the same line-to-pixel mapping to other callers.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    public class GdiDocumentPainter
    {
        /// <summary>
        /// True only when every bit of option is set in options, so a combined flag counts only if
        /// all of its bits are present.
        /// </summary>
        static bool IsOptionSet(IssuePainterOptions options, IssuePainterOptions option)
        {
            return (options & option) == option;
        }

        static IssuePainterBase GetPainter(IssuePainterOptions type, Graphics graphics, TextDocument document, TextView view, Rectangle rect)
        {
            // Simple is tested before Gap, so when both are set the simple painter is used. When
            // neither is set, null is returned and no issues are drawn by this painter.
            if (IsOptionSet(type, IssuePainterOptions.Simple))
                return new IssuePainter(graphics, view, document, rect);

            if (IsOptionSet(type, IssuePainterOptions.Gap))
                return new IssueGapPainter(graphics, view, document, rect);

            return null;
        }

        static IssuePainterBase GetBackGroundPainter(IssuePainterOptions type, Graphics graphics, TextDocument document, TextView view, Rectangle rect, Color backgroundColor, int viewStartY, int viewStopY)
        {
            // Uses the same Simple-before-Gap precedence as GetPainter.
            if (IsOptionSet(type, IssuePainterOptions.Simple))
                return new IssueBackgroundPainter(graphics, view, document, rect, viewStartY, viewStopY, backgroundColor);

            if (IsOptionSet(type, IssuePainterOptions.Gap))
                return new IssueGapBackgroundPainter(graphics, view, document, rect, viewStartY, viewStopY, backgroundColor);

            return null;
        }

        /// <summary>
        /// Converts the view's line range into pixel rows. Lines are 1-based, so the top uses
        /// TopLine - 1, and the start is clamped to the rectangle's top. The bottom line is raised
        /// to TopLine + VisibleLineCount - 1 so the band keeps the full view height even past the
        /// document's end. For example, with a rectangle at Y 0 and height 202, 100 lines and 20
        /// visible, yScale is 200/119 ≈ 1.68. With TopLine 50, the start is round(49 × 1.68) = 82
        /// and the stop is round(69 × 1.68) + 1 = 117.
        /// </summary>
        static void GetPainterParams(TextDocument textDocument, TextView view, Rectangle rect, out int viewStartY, out int viewStopY, out double yScale)
        {
            yScale = GetYScale(textDocument, view, rect);

            viewStartY = (int)Math.Round((view.TopLine - 1) * yScale) + rect.Y;
            if (viewStartY < rect.Y)
                viewStartY = rect.Y;

            int bottomLine = view.BottomLine;
            if (bottomLine < view.TopLine + view.VisibleLineCount - 1)
                bottomLine = view.TopLine + view.VisibleLineCount - 1;

            viewStopY = (int)Math.Round(bottomLine * yScale) + 1 + rect.Y;
        }

        static void DrawBackground(Graphics graphics, Rectangle rect, Color color)
        {
            using (SolidBrush bkBrush = new SolidBrush(color))
                graphics.FillRectangle(bkBrush, rect);
        }

        static void DrawTextViewRect(Graphics graphics, Rectangle rect, int viewStartY, int viewStopY, Color color)
        {
            // A fixed light blue with alpha 170 fills the band, so whatever was drawn underneath
            // still shows through.
            Color baseColor = Color.FromArgb(192, 221, 252);
            baseColor = Color.FromArgb(170, baseColor);
            using (Brush brush = new SolidBrush(baseColor))
                graphics.FillRectangle(brush, rect.X, viewStartY, rect.Width, viewStopY - viewStartY);
        }

        /// <summary>
        /// Draws the rectangle's bottom and left edges and a line just above the visible band in a
        /// blend of the margin colour. The band then gets dark right and bottom edges and light
        /// left and top edges.
        /// </summary>
        static void DrawTextViewOutline(Graphics graphics, Rectangle rect, int viewStartY, int viewStopY)
        {
            int viewWidth = rect.Width;
            using (Pen pen = new Pen(CodeRush.Color.Blend(CodeRush.VSSettings.IndicatorMargin.BackgroundColor, SystemColors.ControlDark, 75)))
            {
                graphics.SmoothingMode = SmoothingMode.None;
                graphics.DrawLine(pen, rect.X, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
                graphics.DrawLine(pen, rect.X, rect.Top, rect.X, rect.Bottom);
                graphics.DrawLine(pen, rect.X + 1, viewStartY - 1, rect.X + viewWidth, viewStartY - 1);
            }

            using (Pen pen = new Pen(Color.FromArgb(80, Color.Black)))
            {
                graphics.DrawLine(pen, rect.X + viewWidth - 1, viewStartY, rect.X + viewWidth - 1, viewStopY);
                graphics.DrawLine(pen, rect.X + 1, viewStopY, rect.X + viewWidth, viewStopY);
            }

            using (Pen pen = new Pen(Color.FromArgb(140, Color.White)))
            {
                graphics.DrawLine(pen, rect.X + 1, viewStartY, rect.X + 1, viewStopY);
                graphics.DrawLine(pen, rect.X + 1, viewStartY, rect.X + viewWidth, viewStartY);
            }
        }

        /// <summary>
        /// A null document or view leaves the rectangle untouched.
        /// </summary>
        static void PaintIssues(IssuePainterOptions type, Graphics graphics, TextDocument document, TextView view, Rectangle rect)
        {
            if (document == null || view == null)
                return;

            // The background is the margin colour blended toward black at 96. It also serves as
            // the base colour for the background issue painter.
            Color backgroundColor = CodeRush.Color.Blend(CodeRush.VSSettings.IndicatorMargin.BackgroundColor, Color.Black, 96);
            if (IsOptionSet(type, IssuePainterOptions.Background))
                DrawBackground(graphics, rect, backgroundColor);

            int height;
            int y;
            double scale;

            // Despite their names, height receives viewStartY and y receives viewStopY. Both are
            // passed on in that order.
            GetPainterParams(document, view, rect, out height, out y, out scale);

            IssuePainterBase painter = GetPainter(type, graphics, document, view, rect);
            IssuePainterBase backPainter = GetBackGroundPainter(type, graphics, document, view, rect, backgroundColor, height, y);

            System.Collections.Generic.IEnumerable<CodeIssue> issues = null;
            // Issues are fetched only if at least one painter exists.
            if (backPainter != null || painter != null)
                issues = CodeRush.Issues.GetIssuesInDocumentByPriority(document);

            // The band and outline are drawn before the issues, so issue marks paint over them.
            if (IsOptionSet(type, IssuePainterOptions.ViewOutline))
            {
                DrawTextViewRect(graphics, rect, height, y, backgroundColor);
                DrawTextViewOutline(graphics, rect, height, y);
            }

            // When the options are exactly GapViewOutline, the background issue painter is skipped
            // even if it was created.
            if (type != IssuePainterOptions.GapViewOutline && backPainter != null)
                backPainter.DrawIssues(issues);

            if (painter != null)
                painter.DrawIssues(issues);
        }

        public static int GetScrollableLinesCount(TextView view)
        {
            return GetScrollableLinesCount(view, view.TextDocument);
        }

        /// <summary>
        /// Adding VisibleLineCount - 1 lets the last line scroll to the top of the view. For
        /// example, 100 lines with 20 visible gives 119 scrollable lines.
        /// </summary>
        public static int GetScrollableLinesCount(TextView view, TextDocument document)
        {			
            return document.LineCount + view.VisibleLineCount - 1;
        }

        public static double GetYScale(TextView textView, Rectangle rect)
        {
            if (textView == null)
                return 0;
            return GetYScale(textView.TextDocument, textView, rect);
        }

        /// <summary>
        /// Returns 0 when the document or view is null, and 1 when there are no scrollable lines.
        /// Otherwise it returns pixels per line, with two pixels of height held back. For example,
        /// a height of 202 over 119 lines gives about 1.68.
        /// </summary>
        public static double GetYScale(TextDocument textDocument, TextView textView, Rectangle rect)
        {
            if (textDocument == null || textView == null)
                return 0;

            int outlineCount = GetScrollableLinesCount(textView, textDocument);
            double scale;
            if (outlineCount < 1)
                scale = 1;
            else
                scale = (rect.Height - 2) / (double)outlineCount;
            return scale;
        }

        public static int GetIssueVertOffset(CodeIssue issue, TextView view, Rectangle rect)
        {
            double scale = GetYScale(view, rect);
            DevExpress.CodeRush.StructuralParser.SourceRange range = issue.Range;
            return (int)Math.Round((range.Start.Line + range.End.Line) * scale / 2.0) + rect.Y;
        }
        
        public static void PaintIssues(Graphics graphics, TextDocument document, TextView view, Rectangle rect)
        {
            // Full background, simple issue marks and the visible-lines outline.
            PaintIssues(IssuePainterOptions.Background | IssuePainterOptions.Simple | IssuePainterOptions.ViewOutline, graphics, document, view, rect);
        }

        public static void PaintIssuesInGaps(Graphics graphics, TextDocument document, TextView view, Rectangle rect)
        {
            // Same as PaintIssues, but with the gap painters in place of the simple ones.
            PaintIssues(IssuePainterOptions.Background | IssuePainterOptions.Gap | IssuePainterOptions.ViewOutline, graphics, document, view, rect);
        }

        public static void PaintIssuesInGapsWithoutViewOutline(Graphics graphics, TextDocument document, TextView view, Rectangle rect)
        {
            // Gap painters without the visible-lines band and outline.
            PaintIssues(IssuePainterOptions.Background | IssuePainterOptions.Gap, graphics, document, view, rect);
        }
    
        public static void PaintViewOutline(Graphics graphics, TextDocument document, TextView view, Rectangle rect)
        {
            // With only GapViewOutline, the background issue painter is skipped; whether anything
            // else is drawn depends on which bits that flag sets.
            PaintIssues(IssuePainterOptions.GapViewOutline, graphics, document, view, rect);
        }
    }
}
