/*
 * Lets callers ask a coverage window to locate a given method.
 */
namespace DevExpress.CodeRush.VSContinuousTesting.CodeCoverage {
    using DevExpress.CodeRush.ContinuousTesting.Core;

    public interface ICodeCoverageToolWindow {
        void LocateActive(IMethodInfo info);
    }

}
