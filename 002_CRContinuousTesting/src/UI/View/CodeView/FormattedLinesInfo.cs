/*
 * Computes size metrics for a set of formatted lines in one pass when it is constructed. Example:
 * widths 100 and 60, lengths 10 and 5, heights 15 and 15 give extent 100 by 30, average character
 * width 160/15 (about 10.67), average character height 15 and maximum line length 10.
 */
#region using
    using System;
    using System.Collections.Generic;
    using System.Linq;
#endregion using
namespace CR_ContinuousTesting.UI.View.CodeView {
    using DevExpress.CodeRush.StructuralParser;
    public class FormattedLinesInfo {
        double extentWidth;
        double extentHeight;
        double avgCharWidth;
        double avgCharHeight;
        int linesCount;
        int maxLineLength;
        TextSpan span;

        /// <summary>
        /// Every field is reset first, so an empty sequence leaves all the metrics at zero and a
        /// zero-length span.
        /// </summary>
        void MeasureLines(IEnumerable<IFormattedLine> lines) {
            extentWidth = extentHeight = avgCharWidth = avgCharHeight = 0d;
            linesCount = maxLineLength = 0;
            int totalChars = 0;
            int lineChars = 0;
            double totalCharsWidth = 0d;
            foreach(var line in lines) {
                linesCount++;
                totalChars += line.Length;
                totalCharsWidth += line.Width;
                extentWidth = Math.Max(extentWidth, line.Width);
                maxLineLength = Math.Max(maxLineLength, line.Length);
                extentHeight += line.Height;
                // Overwritten on each pass, so only the last line's LineLength reaches the span.
                lineChars = line.LineLength;
            }
            // Both averages guard against division by zero when there are no characters or no
            // lines.
            avgCharWidth = totalChars > 0 ? totalCharsWidth / (double)totalChars : 0d;
            avgCharHeight = linesCount > 0 ? extentHeight / (double)linesCount : 0d;
            span = new TextSpan(0, lineChars);
        }
        public FormattedLinesInfo(IEnumerable<IFormattedLine> lines) {
            MeasureLines(lines);
        }

        public double ExtentHeight { get { return extentHeight; } }
        public double ExtentWidth { get { return extentWidth; } }
        public double AvgCharWidth { get { return avgCharWidth; } }
        public double AvgCharHeight { get { return avgCharHeight; } }
        public int LinesCount { get { return linesCount; } }
        public int MaxLineLength { get { return maxLineLength; } }
        /// <summary>
        /// Ignores maxLineLength and span; it checks only the other five metrics.
        /// </summary>
        public bool IsEmpty {
            get {
                return extentWidth == 0d &&
                    extentHeight == 0d &&
                    avgCharWidth == 0d &&
                    avgCharHeight == 0d &&
                    linesCount == 0;
            }
        }
        public TextSpan Span { get { return span; } }
    }
}
