// Stand-in for the IDE test platform's execution context (see TestPlatformCore.csproj): how a run is
// carried out and reported.
using System;
using Microsoft.VisualStudio.TestPlatform.ObjectModel;

namespace Microsoft.VisualStudio.TestPlatform.Core.Internal
{
  public class TestExecutionContext
  {
    /// <param name="frequencyOfRunStatsChangeEvent">Results are handed to the run log in batches of this many.</param>
    /// <param name="runStatsChangeEventTimeout">A smaller batch is handed on once this time has passed since the last.</param>
    /// <param name="isDesignMode">Runs are not started from an editor here; the context keeps no trace of it.</param>
    /// <param name="testRunDirectory">The folder the adapters run in; without one, the results directory of the settings.</param>
    public TestExecutionContext(long frequencyOfRunStatsChangeEvent, TimeSpan runStatsChangeEventTimeout, bool inIsolation,
      bool keepAlive, bool isDataCollectionEnabled, bool isDesignMode, bool isDebug, string testRunDirectory, string solutionDirectory)
    {
      FrequencyOfRunStatsChangeEvent = Math.Max(1, frequencyOfRunStatsChangeEvent);
      RunStatsChangeEventTimeout = runStatsChangeEventTimeout;
      InIsolation = inIsolation;
      KeepAlive = keepAlive;
      IsDataCollectionEnabled = isDataCollectionEnabled;
      IsDebug = isDebug;
      TestRunDirectory = testRunDirectory;
      SolutionDirectory = solutionDirectory;
    }

    internal long FrequencyOfRunStatsChangeEvent { get; }
    internal TimeSpan RunStatsChangeEventTimeout { get; }
    internal bool InIsolation { get; }
    internal bool KeepAlive { get; }
    internal bool IsDataCollectionEnabled { get; }
    internal bool IsDebug { get; }
    internal string TestRunDirectory { get; }
    internal string SolutionDirectory { get; }

    /// <summary>
    /// The RunConfiguration section of the run's settings.
    /// </summary>
    public RunConfiguration TestRunConfiguration { get; set; }
  }
}
