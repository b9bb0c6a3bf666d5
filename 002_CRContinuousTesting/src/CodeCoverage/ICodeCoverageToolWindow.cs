/*
 * Lets the engine ask the coverage tool window to locate a given method.
 */
using CR_ContinuousTesting.Core;
namespace CR_ContinuousTesting.CodeCoverage
{
    public interface ICodeCoverageToolWindow
    {
        void LocateActive(IMethodInfo info);
    }
}
