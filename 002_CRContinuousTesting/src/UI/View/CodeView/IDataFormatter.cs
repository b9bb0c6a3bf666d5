/*
 * Converts data it supports, as reported by SupportsType, into formatted lines.
 */
using System.Collections.Generic;
namespace CR_ContinuousTesting.UI.View.CodeView
{
    public interface IDataFormatter
    {
        bool SupportsType(object data);
        IEnumerable<IFormattedLine> GetFormattedLines(object data);
    }
}
