// Stand-in for the IDE (it can't run here): a command that runs unit tests (018's runner, the core's unit-test engine)
// is followed to the run's end, as the user watches it: the shell's thread keeps running what the runner posts to it
// while the tests run off it; then what the runner reported is printed: the status bar's text and each test's
// outcome, with the message of a test that did not pass.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;

namespace IdeHost
{
	public partial class Ide
	{
		/// <summary>How long a test run (with its build) may take before the stand-in stops waiting for it.</summary>
		static readonly TimeSpan TestRunTimeout = TimeSpan.FromMinutes(2);

		/// <summary>Runs the command; if it started a test run, waits for the run's end and prints its results.</summary>
		public void RunCommandAndTests(string name, string arguments)
		{
			IUnitTestServiceEngine engine = CodeRush.UnitTests;
			if (engine == null)
			{
				RunCommand(name, arguments);
				return;
			}
			// The open solution is parsed, its files' code issues are checked (ToolWindows.Rows.cs) or its active document's
			// on idle (Ide.EditorIdle.cs) and the tests of its files are found before the user runs them.
			WaitFor(() => (!_Dte.SolutionObject.get_IsOpen() || CodeRush.Source.ActiveSolution == null || CodeRush.Source.ActiveSolution.IsParsed) && SolutionIssuesChecked() && ActiveDocumentIssuesChecked()
				&& engine.ServiceState != TestServiceState.TestsSearching && engine.ServiceState != TestServiceState.Loading);
			bool started = false, finished = false;
			List<TestMethod> executed = new List<TestMethod>();
			TestEmptyHandler onStarted = () => started = true;
			TestEmptyHandler onFinished = () => finished = true;
			TestsHandler onExecuted = tests =>
			{
				foreach (TestMethod test in tests)
					if (!executed.Contains(test))
						executed.Add(test);
			};
			engine.ExecuteTestsStarted += onStarted;
			engine.ExecuteTestsFinished += onFinished;
			engine.TestsExecuted += onExecuted;
			try
			{
				RunCommand(name, arguments);
				if (started || engine.ServiceState == TestServiceState.TestsStarted)
					WaitFor(() => finished);
			}
			finally
			{
				engine.ExecuteTestsStarted -= onStarted;
				engine.ExecuteTestsFinished -= onFinished;
				engine.TestsExecuted -= onExecuted;
			}
			if (!started)
				return;
			_Out.WriteLine("Status bar: {0}", _Dte.StatusBarObject.Text);
			foreach (TestMethod test in executed)
			{
				string message = null;
				foreach (TestResult result in test.TestResults ?? new TestResult[0])
					if (!string.IsNullOrEmpty(result.Message))
						message = result.Message.Trim();
				_Out.WriteLine("  {0}: {1}{2}", test.FullName, Outcome(test.Status), message == null ? string.Empty : " (" + message + ")");
			}
		}

		static string Outcome(TestStatus status)
		{
			switch (status)
			{
				case TestStatus.Failure:
				case TestStatus.FailedWithChanges:
					return "Failed";
				case TestStatus.Ignored:
					return "Ignored";
				default:
					return status.ToString();
			}
		}

		/// <summary>Runs what is posted to the shell's thread until the condition holds (or the run's time is up).</summary>
		void WaitFor(Func<bool> condition)
		{
			Stopwatch watch = Stopwatch.StartNew();
			_Thread.RunPosted();
			while (!condition() && watch.Elapsed < TestRunTimeout)
			{
				System.Threading.Thread.Sleep(20);
				_Thread.RunPosted();
			}
		}
	}
}
