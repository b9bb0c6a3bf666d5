/*
 * One rendered line of formatted text spans, with its size, background, line number and lengths;
 * only Height can be set.
 */
using System.Collections.Generic;
using System.Windows.Media;
namespace CR_ContinuousTesting.UI.View.CodeView
{
    public interface IFormattedLine
    {
        IEnumerable<FormattedTextSpan> FormattedText { get; }
        double Width { get; }
        double Height { get; set; }
        int Length { get; }
        Brush Background { get; }
        int LineNumber { get; }
        int LineLength { get; }
    }
}
