/*
 * Holds the registered data formatters and the active one, plus the formatted lines and their
 * info. Formatters can be registered, unregistered or replaced as a set.
 */
using System.Collections.Generic;
namespace CR_ContinuousTesting.UI.View.CodeView
{
    public interface IFormattedLineContainer
    {
        IEnumerable<IDataFormatter> Formatters { get; set; }
        void RegisterDataFormatter(IDataFormatter formatter);
        void UnRegisterDataFormatter(IDataFormatter formatter);

        IDataFormatter ActiveFormatter { get; }
        FormattedLinesInfo LinesInfo { get; }
        IEnumerable<IFormattedLine> Lines { get; }
    }
}
