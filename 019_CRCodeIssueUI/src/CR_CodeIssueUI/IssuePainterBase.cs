/*
 * Base for painters that map document lines onto a vertical strip cut into gaps of GapWidth
 * pixels. The constructor computes the Y scale and the lines-per-gap ratio once. It then calls the
 * virtual GetPaintProcessor to pick the processor that orders drawing. DrawIssues passes the
 * issues to that processor, which calls back the subclass's DrawIssue. Hit testing uses the same
 * gap geometry, and GetGapNumber and GetLineNumber map a point back to a gap and a line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using DevExpress.CodeRush.TextMarkers;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = System.Drawing.Point;

namespace CR_CodeIssueUI
{
    public abstract class IssuePainterBase
    {
        public const int GapWidth = 6;

        /// <summary>
        /// Kept as object. Graphics and Context each cast it with as, so the one whose type was not
        /// passed returns null.
        /// </summary>
        private object _Context;
        private TextView _View;
        private TextDocument _Document;
        private Rectangle _PainterRect;

        private double _GapWidth;
        private double _GapsInRect;
        private int _ScrollableLines;
        private double _LinesInGap;
        private double _YScale;

        private IssuePaintProcessor _Processor;

        public Graphics Graphics
        {
            get
            {
                return _Context as Graphics;
            }
        }

        public IDrawingSurface Context
        {
            get
            {
                return _Context as IDrawingSurface;
            }
        }

        public TextView View
        {
            get
            {
                return _View;
            }
        }

        public TextDocument Document
        {
            get 
            {
                return _Document;
            }
        }

        public Rectangle PainterRect
        {
            get
            {
                return _PainterRect;
            }
        }

        public double YScale
        {
            get
            {
                return _YScale;
            }
        }

        public double GapsInRect
        {
            get
            {
                return _GapsInRect;
            }
        }

        public int ScrollableLines
        {
            get
            {
                return _ScrollableLines;
            }
        }


        public double LinesInGap
        {
            get
            {
                return _LinesInGap;
            }
        }

        public IssuePainterBase(object context, TextView view, TextDocument document, Rectangle rect)
        {
            _Context = context;
            _View = view;
            _Document = document;
            _PainterRect = rect;
            _YScale = GdiDocumentPainter.GetYScale(view, rect);

            _GapWidth = GapWidth;
            // An int height divided by a double gives a fractional count. For example, Height 62
            // gives 60 / 6 = 10 gaps.
            _GapsInRect = (rect.Height - 2) / _GapWidth;
            // Only an exact zero, which comes from a height of 2, is replaced. A height of 5 gives
            // 0.5 and is kept.
            if (_GapsInRect == 0)
                _GapsInRect = 1;
            _ScrollableLines = GdiDocumentPainter.GetScrollableLinesCount(view, document);
            // For example, 100 scrollable lines over 10 gaps give 10 lines per gap.
            _LinesInGap = _ScrollableLines / _GapsInRect;

            // This virtual call runs before any derived constructor body. An override must not
            // rely on fields that a subclass sets in its own constructor.
            _Processor = GetPaintProcessor();
        }

        public abstract void DrawIssue(CodeIssue issue);

        protected int GetMiddleGapOffsetsForIssue(CodeIssue issue)
        {
            int start, end;
            GetGapOffsetsForIssueBackground(issue, out start, out end);
            // Integer average of the band's top and bottom, e.g. start 18 and end 24 give 21.
            return (start + end) / 2;
        }

        protected void GetGapOffsetsForIssueBackground(CodeIssue issue, out int start, out int end)
        {
            start = 0;
            end = 0;
            int issueLineCount = issue.Range.LineCount;
            SourceRange range = issue.Range;
            // For example, a 25-line issue with LinesInGap 10 gives round(2.5) = 2 under banker's
            // rounding.
            int gapLineCount = (int)Math.Round(issueLineCount / LinesInGap); // how lines in current gap will fill issue
            // An even gap count is cut by one so the band spans an odd number of gaps. The count
            // of 2 from the example becomes 1, and a count that rounds to 0 becomes 1 below.
            if (gapLineCount > 0 && (Math.IEEERemainder(gapLineCount, 2) == 0))
                gapLineCount--;
            if (gapLineCount == 0)
                gapLineCount = 1;
            int offIssue = (int)Math.Ceiling(((range.Start.Line - 1) / LinesInGap));
            start = PainterRect.Y + offIssue * GapWidth;
            end = start + gapLineCount * GapWidth;
        }

        protected virtual IssuePaintProcessor GetPaintProcessor()
        {
            return new IssuePaintProcessor();
        }

        public void DrawIssues(IEnumerable<CodeIssue> issues)
        {
            // A null sequence draws nothing. Otherwise the processor decides the order and calls
            // DrawIssue back on this painter.
            if (issues == null)
                return;
            _Processor.DrawIssues(this, issues);
        }

        public virtual bool ContainsPoint(CodeIssue issue, Point point)
        {
            if (issue == null) return false;
            Rectangle rect;
            // Issues of exactly one line are hit within 3 pixels of their gap middle. All others,
            // including zero-line ranges, are hit anywhere in their gap band.
            if (issue.Range.LineCount == 1)
            {
                int gapMiddle = GetMiddleGapOffsetsForIssue(issue);
                rect = Rectangle.FromLTRB(PainterRect.X, gapMiddle - 3, PainterRect.X + PainterRect.Width, gapMiddle + 3);
            }
            else
            {
                int start, end;
                GetGapOffsetsForIssueBackground(issue, out start, out end);
                rect = Rectangle.FromLTRB(PainterRect.X, start, PainterRect.X + PainterRect.Width, end);
            }
            return rect.Contains(point);
        }

        public CodeIssue[] GetIssuesInPoint(IEnumerable<CodeIssue> issues, Point point)
        {
            // Point.IsEmpty is true at (0,0), so that point returns null rather than an empty
            // array.
            if (issues == null || point.IsEmpty) return null;
            var result = new List<CodeIssue>();
            foreach (var issue in issues)
            {
                if (ContainsPoint(issue, point))
                {
                    result.Add(issue);
                }
            }
            return result.ToArray();
        }

        public int GetGapNumber(Point pos)
        {
            if (pos.IsEmpty) return -1;
            int y = pos.Y - PainterRect.Y;
            if (y < 0)
                return -1;
            // y / GapWidth is integer division, done before the cast. For example, y 17 gives gap
            // 2.
            return (int)Math.Ceiling((double)(y / GapWidth));
        }

        public int GetLineNumber(Point pos)
        {
            int gapNumber = GetGapNumber(pos);
            if (gapNumber < 0)
                return 0;
            int result = (int)(gapNumber * LinesInGap);
            if (result <= 0)
                result = 1;
            return result;
        }
    }
}
