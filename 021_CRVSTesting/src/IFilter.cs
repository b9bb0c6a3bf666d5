/*
 * Contract that decides which test elements run, plus a flag for ignored tests.
 */
using Microsoft.VisualStudio.TestTools.Common;

namespace CR_VSTesting 
{
    public interface IFilter
    {
        bool Filter(ITestElement msTest);
        bool RunIgnoredTests { get; }
    }
}
