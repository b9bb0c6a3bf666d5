using System.Collections.Generic;
using System.Threading;
using DevExpress.CodeRush.Core.Testing;
using Microsoft.VisualStudio.TestPlatform.ObjectModel;
using Microsoft.VisualStudio.TestPlatform.ObjectModel.Client;
using Microsoft.VisualStudio.TestPlatform.ObjectModel.Logging;

namespace CR_VSTesting
{
  /// <summary>
  /// Receives the platform's events of one run and reports each result, with its console and error
  /// output, to the request's listener; the executor waits on it for the run's end.
  /// </summary>
  internal class TestRunLog : ITestRunEventsHandler
  {
    private readonly ExecuteTestData _Data;
    private readonly ManualResetEvent _Finished = new ManualResetEvent(false);

    public TestRunLog(ExecuteTestData data)
    {
      _Data = data;
    }

    public void WaitForFinish()
    {
      _Finished.WaitOne();
    }

    public void HandleTestRunStatsChange(TestRunChangedEventArgs testRunChangedArgs)
    {
      if (testRunChangedArgs != null)
        Report(testRunChangedArgs.NewTestResults);
    }

    /// <summary>
    /// The last results are reported, and the error that stopped the run, before the run counts as
    /// finished.
    /// </summary>
    public void HandleTestRunComplete(TestRunCompleteEventArgs testRunCompleteArgs, TestRunChangedEventArgs lastChunkArgs,
      ICollection<AttachmentSet> runContextAttachments, ICollection<string> executorUris)
    {
      try
      {
        if (lastChunkArgs != null)
          Report(lastChunkArgs.NewTestResults);
        if (testRunCompleteArgs != null && testRunCompleteArgs.Error != null)
          _Data.Listener.LogException(testRunCompleteArgs.Error);
      }
      finally
      {
        _Finished.Set();
      }
    }

    public void HandleLogMessage(TestMessageLevel level, string message)
    {
      if (!string.IsNullOrEmpty(message))
        _Data.Listener.WriteLineToOutput(message);
    }

    public void HandleRawMessage(string rawMessage)
    {
    }

    /// <summary>
    /// Runs are never started to be debugged (the execution context says so), so no process is.
    /// </summary>
    public int LaunchProcessWithDebuggerAttached(TestProcessStartInfo testProcessStartInfo)
    {
      throw new System.NotSupportedException("The runner does not debug tests.");
    }

    private void Report(IEnumerable<Microsoft.VisualStudio.TestPlatform.ObjectModel.TestResult> results)
    {
      if (results == null)
        return;
      foreach (var msResult in results)
      {
        string output = Helper.GetConsoleOut(msResult);
        if (!string.IsNullOrEmpty(output))
          _Data.Listener.ConsoleOutput(output);
        string error = Helper.GetErrorOut(msResult);
        if (!string.IsNullOrEmpty(error))
          _Data.Listener.ErrorOutput(error);
        // Statuses the listener has no name for give no result, so nothing is reported for them.
        DevExpress.CodeRush.Core.Testing.TestResult dxResult = Helper.GetTestResult(msResult);
        if (dxResult != null)
          _Data.Listener.TestExecuteFinished(Helper.GetNativeTestMethod(msResult.TestCase), dxResult, _Data.ProjectName);
      }
    }
  }
}
