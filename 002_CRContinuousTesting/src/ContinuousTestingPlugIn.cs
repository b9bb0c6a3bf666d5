using CR_ContinuousTesting.CodeCoverage;
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Profiling;
using DevExpress.CodeRush.PlugInCore;

namespace CR_ContinuousTesting
{
    /// <summary>
    /// Starts continuous testing when the plug-in loads: the service that keeps the discovered methods and the
    /// coverage results, the profiling engine, and the coverage window's engine that hands them to the window,
    /// the test runner's coverage actions and the options (CodeCoverageWindowEngine.Instance); stops them when
    /// it unloads.
    /// </summary>
    public class ContinuousTestingPlugIn : StandardPlugIn
    {
        CodeCoverageWindowEngine engine;

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            engine = new CodeCoverageWindowEngine();
            var service = new ContinuousTestingService(engine, new MethodInfoSearcherProvider());
            var profiling = new ProfilingEngine(engine, new ProfilingRegistration(), new ProfilingCommunicationProvider());
            engine.Start(service, profiling, new CodeRushInterop(), new NavigationService());
        }

        public override void FinalizePlugIn()
        {
            if (engine != null)
                engine.Stop();
            engine = null;
            base.FinalizePlugIn();
        }
    }
}
