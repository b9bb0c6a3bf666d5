/*
 * Contract for the coverage window engine: accessors for its dependencies and options, a Start and
 * Stop lifecycle, and commands to show the window, locate the method under the caret and turn off
 * the window hint.
 */
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Options;
using CR_ContinuousTesting.Profiling;

namespace CR_ContinuousTesting.CodeCoverage
{
    public interface ICodeCoverageWindowEngine
    {
        IContinuousTestingService CTService { get; }
        INavigationService NavigationService { get; }
        IProfilingEngine ProfilingEngine { get; }
        ICodeRushInterop Interop { get; }
        ContinuousTestingOptions Options { get; }


        /// <summary>
        /// The arguments passed here are the objects the matching getters later return.
        /// </summary>
        void Start(IContinuousTestingService ctService, IProfilingEngine profilingEngine, ICodeRushInterop interop, INavigationService navigationService);
        void Stop();
        void ShowCodeCoverageWindow();
        void ShouldNotShowWindowHint();
        void LocateActive();
    }
}
