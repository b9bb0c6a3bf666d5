/*
 * A numbered source line with its length and classified spans.
 */
using System.Collections.Generic;
namespace CR_ContinuousTesting.UI.View.CodeView
{
    public interface ISyntaxLine
    {
        int Number { get; }
        int Length { get; }
        IEnumerable<ClassifiedSpan> Spans { get; }
    }
}
