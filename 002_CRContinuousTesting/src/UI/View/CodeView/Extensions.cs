/*
 * Extension helpers for the code view: brush comparison by string form, finding an inherited
 * background, and summing line metrics for layout and painting.
 */
namespace CR_ContinuousTesting.UI.View.CodeView {
    using System;

    public static class Extensions {
        public static readonly string strTransparent = "#00FFFFFF";

        public const string STR_LineBreak = "\r\n";

        public static readonly string[] ARR_LineBreak = { STR_LineBreak, "\r", "\n" };

        #region Methods
        /// <summary>
        /// Compares by ToString, so separate brushes with the same text form count as equal; a null
        /// on either side throws inside the try and yields false, even when both are null.
        /// </summary>
        public static bool EqualTo(this System.Windows.Media.Brush x, System.Windows.Media.Brush y) {
            try {
                return x.ToString() == y.ToString();
            } catch {
                return false;
            }
        }
        public static bool EqualTo(this System.Windows.Media.Brush x, string str) {
            try {
                return x.ToString() == str;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// Only a brush whose string form is exactly strTransparent matches; a null brush gives
        /// false.
        /// </summary>
        public static bool IsTransparent(this System.Windows.Media.Brush x) {
            try {
                return x.ToString() == strTransparent;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// Walks up Parent while it is still a Control and returns the first non-null Background,
        /// or White when the chain ends without one.
        /// </summary>
        public static System.Windows.Media.Brush GetParentBackground(this System.Windows.Controls.Control control) {
            for(System.Windows.Controls.Control ctrl = control; ctrl != null; ctrl = ctrl.Parent as System.Windows.Controls.Control)
                if(ctrl.Background != null)
                    return ctrl.Background;

            return System.Windows.Media.Brushes.White;
        }
        #region Helper Methods
        /// <summary>
        /// Width and length restart at zero, while a positive incoming height acts as a floor that
        /// grows to the tallest span. Example: spans 10.5 and 20 wide with 3 and 4 characters give
        /// width 30.5 and length 7.
        /// </summary>
        public static void CalculateMetrics(this IFormattedLine line, ref double width, ref double height, ref int length) {
            width = 0.0;
            length = 0;
            height = height > 0.0 ? height : 0.0;

            float currWidth = 0.0f;
            foreach(FormattedTextSpan text in line.FormattedText) {
                currWidth += (float)text.WidthIncludingTrailingWhitespace;
                length += text.Text.Length;
                if(text.Height > 0.0)
                    height = Math.Max(height, text.Height);
            }
            width = currWidth;
        }
        /// <summary>
        /// The Y offset of a line is the sum of the heights of the lines before it; heights 15 and
        /// 15 put the third line at 30. An unknown line number returns (0,0), the same as the first
        /// line.
        /// </summary>
        public static System.Windows.Point Point(this System.Collections.Generic.IEnumerable<IFormattedLine> lines, int lineNumber) {
            double currHeight = 0.0;
            foreach(IFormattedLine line in lines) {
                if(line.LineNumber == lineNumber)
                    return new System.Windows.Point(0.0, currHeight);
                currHeight += line.Height;
            }
            return new System.Windows.Point(0.0, 0.0);
        }
        #endregion
        #endregion Methods
    }
}
