/*
 * WPF FormattedText built from text run properties, drawn left to right in the invariant culture,
 * that also remembers the source TextSpan it covers and the properties it came from. The painter
 * reads the properties for the background and the size for the box behind the text.
 */
#region using
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
#endregion using
namespace CR_ContinuousTesting.UI.View.CodeView {
    using DevExpress.CodeRush.StructuralParser;
    using System.Globalization;
    using System.Windows.Media.TextFormatting;

    public class FormattedTextSpan : FormattedText {
        #region Fields and Properties
        public double EmSize { get; private set; }
        public TextSpan Span { get; private set; }
        public TextRunProperties Properties { get; private set; }
        public Size Size { get { return new Size(this.WidthIncludingTrailingWhitespace, this.Height); } }
        #endregion Fields and Properties

        #region Constructors
        public FormattedTextSpan(string text, TextSpan span, TextRunProperties props)
            : base(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, props.Typeface, props.FontRenderingEmSize, props.ForegroundBrush) {
            EmSize = props.FontRenderingEmSize;
            Span = span;
            Properties = props;
        }
        public FormattedTextSpan(string text, int start, TextRunProperties props)
            : this(text, new TextSpan(start, text.Length), props) {
        }
        /// <summary>
        /// Restyles an existing span: the text and position are kept, and the properties are
        /// replaced.
        /// </summary>
        public FormattedTextSpan(FormattedTextSpan span, TextRunProperties props)
            : this(span.Text, span.Span, props) {
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Returns the part of the text inside both spans. Example: Span 5..15 with a request of
        /// 8..12 gives Substring(3, 4). The spans must overlap, because a negative length makes
        /// Substring throw.
        /// </summary>
        public string GetText(TextSpan span) {
            int start = Math.Max(Span.Start, span.Start);
            int end = Math.Min(Span.End, span.End);
            return this.Text.Substring(start - Span.Start, end - start);
        }
        /// <summary>
        /// Moves the span to a new start and keeps its length equal to the text length.
        /// </summary>
        public void SetSpanStart(int start) {
            Span = new TextSpan(start, Text.Length);
        }
        #endregion Methods
    }
}
