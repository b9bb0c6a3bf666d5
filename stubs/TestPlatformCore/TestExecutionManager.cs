// Stand-in for the IDE test platform's execution manager (see TestPlatformCore.csproj): runs test cases
// through the executors of the adapters the platform knows, on a thread of its own, and hands their
// results to the run log in batches.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.VisualStudio.TestPlatform.Core.Internal;
using Microsoft.VisualStudio.TestPlatform.Core.TestPluginsFramework;
using Microsoft.VisualStudio.TestPlatform.ObjectModel;
using Microsoft.VisualStudio.TestPlatform.ObjectModel.Adapter;
using Microsoft.VisualStudio.TestPlatform.ObjectModel.Client;
using Microsoft.VisualStudio.TestPlatform.ObjectModel.Logging;

namespace Microsoft.VisualStudio.TestPlatform.Core
{
  public class TestExecutionManager : IDisposable
  {
    Thread _Thread;
    readonly List<ITestExecutor> _Running = new List<ITestExecutor>();

    /// <summary>
    /// Starts the run and returns. Each test case goes to the executor whose ExtensionUri is the
    /// case's ExecutorUri; the results reach testRunLog as the context's batches, and the end of the
    /// run as HandleTestRunComplete (with the error that stopped it, if one did). testCaseLog, when
    /// given, is told of each case too. With a framework, the run configuration targets it.
    /// </summary>
    public void RunTestsAsync(IEnumerable<TestCase> tests, IRunSettings settings, TestExecutionContext context,
      ITestExecutionRecorder testCaseLog, ITestRunEventsHandler testRunLog, Framework framework)
    {
      if (framework != null)
      {
        if (context.TestRunConfiguration == null)
          context.TestRunConfiguration = new RunConfiguration();
        context.TestRunConfiguration.TargetFramework = framework;
      }
      List<TestCase> cases = tests.ToList();
      _Thread = new Thread(() => Run(cases, settings, context, testCaseLog, testRunLog)) { IsBackground = true, Name = "Test run" };
      _Thread.Start();
    }

    void Run(List<TestCase> cases, IRunSettings settings, TestExecutionContext context, ITestExecutionRecorder testCaseLog, ITestRunEventsHandler testRunLog)
    {
      var handle = new FrameworkHandle(context, testCaseLog, testRunLog);
      var runContext = new RunContext(settings, context);
      var executorUris = new List<string>();
      Exception error = null;
      var watch = Stopwatch.StartNew();
      try
      {
        List<Type> executors = TestPluginCache.GetExtensionTypes<ITestExecutor>(false).ToList();
        foreach (var group in cases.GroupBy(c => c.ExecutorUri))
        {
          Type type = executors.FirstOrDefault(t => t.GetCustomAttributes(typeof(ExtensionUriAttribute), false)
            .Cast<ExtensionUriAttribute>().Any(a => new Uri(a.ExtensionUri) == group.Key));
          if (type == null)
          {
            testRunLog.HandleLogMessage(TestMessageLevel.Warning, "No test executor is found for " + group.Key + ".");
            continue;
          }
          var executor = (ITestExecutor)Activator.CreateInstance(type);
          lock (_Running)
            _Running.Add(executor);
          executorUris.Add(group.Key.ToString());
          executor.RunTests(group, runContext, handle);
        }
      }
      catch (Exception e)
      {
        error = e;
      }
      lock (_Running)
        _Running.Clear();
      TestRunChangedEventArgs last = handle.TakeBatch();
      testRunLog.HandleTestRunComplete(
        new TestRunCompleteEventArgs(handle.Statistics(), false, error != null, error, new Collection<AttachmentSet>(), watch.Elapsed),
        last, handle.Attachments, executorUris);
    }

    /// <summary>
    /// Cancels a run still going and waits for its end.
    /// </summary>
    public void Dispose()
    {
      if (_Thread == null)
        return;
      lock (_Running)
        foreach (ITestExecutor executor in _Running)
          executor.Cancel();
      _Thread.Join();
      _Thread = null;
    }

    class RunContext : IRunContext
    {
      readonly TestExecutionContext _Context;

      public RunContext(IRunSettings settings, TestExecutionContext context)
      {
        RunSettings = settings;
        _Context = context;
      }

      public IRunSettings RunSettings { get; }
      public bool KeepAlive { get { return _Context.KeepAlive; } }
      public bool InIsolation { get { return _Context.InIsolation; } }
      public bool IsDataCollectionEnabled { get { return _Context.IsDataCollectionEnabled; } }
      public bool IsBeingDebugged { get { return _Context.IsDebug; } }
      public string TestRunDirectory
      {
        get { return _Context.TestRunDirectory ?? (_Context.TestRunConfiguration == null ? null : _Context.TestRunConfiguration.ResultsDirectory); }
      }
      public string SolutionDirectory { get { return _Context.SolutionDirectory; } }

      /// <summary>
      /// The given cases are the ones to run: there is no filter expression.
      /// </summary>
      public ITestCaseFilterExpression GetTestCaseFilter(IEnumerable<string> supportedProperties, Func<string, TestProperty> propertyProvider)
      {
        return null;
      }
    }

    /// <summary>
    /// What the executors report to: the results are kept and handed on in batches.
    /// </summary>
    class FrameworkHandle : IFrameworkHandle
    {
      readonly TestExecutionContext _Context;
      readonly ITestExecutionRecorder _TestCaseLog;
      readonly ITestRunEventsHandler _RunLog;
      readonly object _Lock = new object();
      readonly List<TestResult> _Results = new List<TestResult>();
      readonly Dictionary<TestOutcome, long> _Outcomes = new Dictionary<TestOutcome, long>();
      long _Executed;
      DateTime _LastBatch = DateTime.UtcNow;

      public FrameworkHandle(TestExecutionContext context, ITestExecutionRecorder testCaseLog, ITestRunEventsHandler runLog)
      {
        _Context = context;
        _TestCaseLog = testCaseLog;
        _RunLog = runLog;
      }

      public Collection<AttachmentSet> Attachments { get; } = new Collection<AttachmentSet>();
      public bool EnableShutdownAfterTestRun { get; set; }

      public TestRunStatistics Statistics()
      {
        lock (_Lock)
          return new TestRunStatistics(_Executed, new Dictionary<TestOutcome, long>(_Outcomes));
      }

      /// <summary>
      /// The results since the last batch; null when there is none.
      /// </summary>
      public TestRunChangedEventArgs TakeBatch()
      {
        lock (_Lock)
        {
          if (_Results.Count == 0)
            return null;
          var batch = new TestRunChangedEventArgs(Statistics(), _Results.ToList(), new TestCase[0]);
          _Results.Clear();
          _LastBatch = DateTime.UtcNow;
          return batch;
        }
      }

      public void RecordStart(TestCase testCase)
      {
        _TestCaseLog?.RecordStart(testCase);
      }

      public void RecordResult(TestResult testResult)
      {
        TestRunChangedEventArgs batch = null;
        lock (_Lock)
        {
          _Results.Add(testResult);
          _Executed++;
          _Outcomes.TryGetValue(testResult.Outcome, out long count);
          _Outcomes[testResult.Outcome] = count + 1;
          if (_Results.Count >= _Context.FrequencyOfRunStatsChangeEvent || DateTime.UtcNow - _LastBatch >= _Context.RunStatsChangeEventTimeout)
            batch = TakeBatch();
        }
        _TestCaseLog?.RecordResult(testResult);
        if (batch != null)
          _RunLog.HandleTestRunStatsChange(batch);
      }

      public void RecordEnd(TestCase testCase, TestOutcome outcome)
      {
        _TestCaseLog?.RecordEnd(testCase, outcome);
      }

      public void RecordAttachments(IList<AttachmentSet> attachmentSets)
      {
        lock (_Lock)
          foreach (AttachmentSet set in attachmentSets)
            Attachments.Add(set);
      }

      public void SendMessage(TestMessageLevel testMessageLevel, string message)
      {
        _RunLog.HandleLogMessage(testMessageLevel, message);
      }

      public int LaunchProcessWithDebuggerAttached(string filePath, string workingDirectory, string arguments, IDictionary<string, string> environmentVariables)
      {
        return _RunLog.LaunchProcessWithDebuggerAttached(new TestProcessStartInfo
        {
          FileName = filePath,
          WorkingDirectory = workingDirectory,
          Arguments = arguments,
          EnvironmentVariables = environmentVariables
        });
      }
    }
  }
}
