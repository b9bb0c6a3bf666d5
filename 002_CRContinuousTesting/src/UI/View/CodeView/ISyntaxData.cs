/*
 * A set of syntax lines, each with classified spans.
 */
using System.Collections.Generic;
namespace CR_ContinuousTesting.UI.View.CodeView
{
    public interface ISyntaxData
    {
        IEnumerable<ISyntaxLine> Lines { get; }
    }
}
