/*
 * Painter that draws one copy of its shape along each line of a source range, stretched to fit
 * that line's text. For each line offset it finds a left point and a right point. The left point
 * is the range start on the first line and the first non-blank character on other lines; the right
 * point is the range end on the last line and the position just past the last non-blank character
 * on other lines. The pixel width between them sets the horizontal scale, the left point moves
 * into frame-local coordinates, and the points from GetPoints are added to the path. Blank lines
 * and lines whose text falls outside the range are skipped.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments.Painters
{
    public abstract class RangeAdornmentPainter : CoordinateAdornmentPainter
    {
        #region Private members
        private SourceRange _Range;
        #endregion

        #region Constructor
        public RangeAdornmentPainter(ViewElementFrameInfo viewInfo, SourceRange range)
            : base(viewInfo)
        {
            this._Range = range;
        }
        #endregion

        #region Private methods
        private void CalculateScale(TextView textView, double wordWidthInPixels)
        {
            Rect startRect = GetStartRect();
            // The width minus WordWidthExtraChars spaces is divided by WordWidthDenominator; for
            // example width 200, SpaceWidth 8, two extra characters and a denominator of 100 give
            // 1.84.
            double horizontalScale = (wordWidthInPixels - WordWidthExtraChars * textView.SpaceWidth) / WordWidthDenominator;
            // A line narrower than the extra allowance would give a negative scale; clamping it to
            // 0 collapses the word-scaled offsets and leaves only the character-scaled ones.
            if (horizontalScale < 0)
                horizontalScale = 0;
            double horizontalCharScale = textView.SpaceWidth / CharWidthDenominator;
            double verticalScale = startRect.Height / LineHeightDenominator;
            this.SetScaleValues(horizontalScale, verticalScale, horizontalCharScale);
        }

        /// <summary>
        /// Returns the index of the first non-whitespace character, or -1 for an empty or
        /// whitespace-only line; "    foo" gives 4.
        /// </summary>
        private int GetFirstCharIndex(TextDocument document, int line)
        {
            string lineText = document.GetLine(line);

            if (string.IsNullOrEmpty(lineText))
                return -1;

            string s = lineText.Trim();
            if (string.IsNullOrEmpty(s))
                return -1;

            int firstCharIndex = 0;
            for (int n = lineText.Length; firstCharIndex < n && char.IsWhiteSpace(lineText[firstCharIndex]); firstCharIndex++)
            {}
            return firstCharIndex;
        }

        /// <summary>
        /// Returns the index of the last non-whitespace character, or -1 for an empty or
        /// whitespace-only line; "foo  " gives 2.
        /// </summary>
        private int GetLastCharIndex(TextDocument document, int line)
        {
            string lineText = document.GetLine(line);

            if (string.IsNullOrEmpty(lineText))
                return -1;

            string s = lineText.Trim();
            if (string.IsNullOrEmpty(s))
                return -1;

            int lastCharIndex = lineText.Length - 1;
            for (; lastCharIndex > 0 && char.IsWhiteSpace(lineText[lastCharIndex]); lastCharIndex--)
            { }
            return lastCharIndex;
        }

        private SourcePoint GetUpperLeftSourcePoint(TextDocument document, SourceRange range, int startLineOffset)
        {
            SourcePoint sourceTopLeft = range.Top;
            SourcePoint sourceBottomRight = range.Bottom;
            int line = sourceTopLeft.Line + startLineOffset;
            // The first line of the range starts exactly at the range's own start column.
            if (line == sourceTopLeft.Line) 
                return sourceTopLeft;
            int firstCharIndex = GetFirstCharIndex(document, line);
            if (firstCharIndex < 0)
                return SourcePoint.Empty;
            // Indexes are 0-based and columns are 1-based, so index 4 becomes column 5, the first
            // visible character.
            SourcePoint mySourcePoint = new SourcePoint(line, firstCharIndex + 1);
            // A line whose first character is at or past the range end has no text inside the
            // range.
            if (mySourcePoint >= sourceBottomRight) 
                return SourcePoint.Empty;
            return mySourcePoint;
        }

        private Point GetUpperLeft(TextView textView, SourceRange range, int lineOffset)
        {          
            SourcePoint sourcePoint = GetUpperLeftSourcePoint(textView.TextDocument, range, lineOffset);
            if (sourcePoint.IsEmpty)
                return Point.Zero;
            return GetPoint(sourcePoint);
        }
        
        private SourcePoint GetUpperRightSourcePoint(TextDocument document, SourceRange range, int startLineOffset)
        {
            SourcePoint sourceTopLeft = range.Top;
            SourcePoint sourceBottomRight = range.Bottom;
            int line = sourceTopLeft.Line + startLineOffset;
            // The last line ends exactly at the range's own end.
            if (line == sourceBottomRight.Line) 
                return sourceBottomRight;
            int lastCharIndex = GetLastCharIndex(document, line);
            if (lastCharIndex < 0)
                return SourcePoint.Empty;
            // Adding 2 turns the 0-based index into the 1-based column just after the last
            // character: "foo  " gives index 2 and column 4.
            SourcePoint mySourcePoint = new SourcePoint(line, lastCharIndex + 2);
            if (mySourcePoint <= sourceTopLeft) 
                return SourcePoint.Empty;
            return mySourcePoint;
        }

        private Point GetUpperRight(TextView textView, SourceRange range, int lineOffset)
        {
            SourcePoint sourcePoint = GetUpperRightSourcePoint(textView.TextDocument, range, lineOffset);
            return GetPoint(sourcePoint);
        }

        private Point[] GetPathPointArray(SourceRange range, TextView textView)
        {
            return GetPathPointArray(range, textView, 0);
        }
        
        private Point[] GetPathPointArray(SourceRange range, TextView textView, int lineOffset)
        {
            if (textView == null)
                return null;

            if (range.IsPoint)
                return null;
            
            SourcePoint sourceTopLeft = range.Top;
            SourcePoint sourceBottomRight = range.Bottom;
            int line = sourceTopLeft.Line + lineOffset;

            // Offsets that fall outside the range's first and last lines produce no points.
            if (line > sourceBottomRight.Line || line < sourceTopLeft.Line)
                return null;

            Point startPt = GetUpperLeft(textView, range, lineOffset);
            Point endPt = GetUpperRight(textView, range, lineOffset);

            // Point.Zero is the reject value returned by GetUpperLeft and GetPoint, so a line that
            // produces it is skipped.
            if (startPt.IsZero || endPt.IsZero)
                return null;

            double wordWidthInPixels = endPt.X - startPt.X;

            // The scales are recomputed for every line, so each line's shape is stretched to that
            // line's own width.
            this.CalculateScale(textView, wordWidthInPixels);

            Point point = TranslateToLocation(startPt);

            return GetPoints(point);
        }

        private void AddPointsToPath(AdornmentGraphicsPath graphicsPath, SourceRange range, TextView textView)
        {
            // Line offsets run from 0 to LineCount - 1, and each offset that yields points adds
            // its own Bezier group.
            int lineCount = (int)range.LineCount;
            for (int n = 0; n < lineCount; n++)
            {
                Point[] bezierPoints = GetPathPointArray(range, textView, n);
                if (bezierPoints == null)
                    continue;
                graphicsPath.AddBeziers(bezierPoints);    
            }
        }

        private AdornmentGraphicsPath GetPath(SourceRange range, TextView textView)
        {
            if (textView == null)
                return null;

            if (range.IsPoint)
                return null;
            AdornmentGraphicsPath graphicsPath = new AdornmentGraphicsPath();
            this.AddPointsToPath(graphicsPath, range, textView);
            return graphicsPath;
        }

        #endregion

        #region PathAdornmentPainter Overrides
        protected override void BuildPath(AdornmentGraphicsPath graphicPath)
        {
            this.AddPointsToPath(graphicPath, this.Range, this.TextView);
        }
        #endregion

        #region Public properties
        public SourceRange Range
        {
            get { return this._Range; }
        }
        #endregion
    }
}
