/*
 * Holds the service's public events and the run lifecycle that feeds them. Results and progress
 * from the test runner arrive through TestExecuteStarted, TestExecuteFinished and the output
 * methods, which hand work to the captured main-thread context through InvokeInMainThread before
 * events are raised. TestExecuteFinished buffers results under a lock so that only one flush is
 * queued at a time. That flush maps native results to known tests, updates progress, raises
 * TestsExecuted and releases the buffer flag. OnExecuteTestsFinished returns the service to
 * Pending, except while coverage communication is still open or the multi-project coverage
 * executor is still active. The Execute, Debug and Coverage overloads turn a scope into
 * per-project filters, and all of them end in Run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.StructuralParser;
using LogAgent = DevExpress.CodeRush.Diagnostics.Core.Log;

namespace CR_UnitTestRunner
{
	partial class UnitTestService
	{
		public event TestEmptyHandler CollectingTestsStarted;
		public event TestEmptyHandler CollectingTestsFinished;
		public event TestEmptyHandler ExecuteTestsFinished;
		public event TestEmptyHandler ExecuteTestsStarted;
		public event TestEmptyHandler TestsCleared;
		public event TestsHandler TestsAdded;
		public event TestsHandler TestsRemoved;
		public event TestsHandler TestsReset;
		public event TestHandler TestUpdated;
		public event TestsHandler TestsExecuted;
		public event TestHandler TestStartExecute;
		public event TextOutputHandler ConsoleTextOutput;
		public event TextOutputHandler ErrorTextOutput;
		public event TestExecuteProgressChangedHandler TestExecuteProgressChanged;
		public event SetupExternalProcessHandler SetupExternalProcess;

		/// <summary>
		/// _Updating acts as a gate: a second start while collecting is ignored, and until
		/// OnCollectingTestsFinished clears the flag, ExecuteItemAtElement and several action
		/// handlers refuse to start tests. A pending focus request is dropped so it cannot be
		/// applied to a later search.
		/// </summary>
		private void OnCollectingTestsStarted()
		{
			if (_Updating)
			{
				return;
			}
			_Updating = true;
			_TestToFocus = null;
			if (CollectingTestsStarted != null)
			{
				InvokeInMainThread((state) =>
				{
					CollectingTestsStarted();
				});
			}
		}

		/// <summary>
		/// Does nothing unless a collecting start was signalled. Adornments are refreshed before
		/// the event is raised. A focus request stored by the tile menu during collecting is
		/// applied afterwards and is always cleared.
		/// </summary>
		private void OnCollectingTestsFinished()
		{
			if (!_Updating)
			{
				return;
			}
			if (CollectingTestsFinished != null)
			{
				InvokeInMainThread((state) =>
				{
					try
					{
						CodeRush.Adornments.RefreshAll();
						CollectingTestsFinished();
						SetFocusOnTest(_TestToFocus);
					}
					finally
					{
						_TestToFocus = null;
					}
				});
			}
			// _Updating is cleared right away, before the posted callback runs, so
			// WaitEndOfSearch, which polls the flag, can continue without waiting for the
			// main-thread work.
			_Updating = false;
		}

		public void OnExecuteTestsFinished()
		{
			OnExecuteTestsFinished(false);
		}

		/// <summary>
		/// Ignored unless a run is in progress. The state returns to Pending on the main thread.
		/// </summary>
		public void OnExecuteTestsFinished(bool aborted)
		{
			if (ServiceState != TestServiceState.TestsStarted)
			{
				return;
			}
			// While coverage data is still being received, the finish is only recorded. The
			// CoverageState setter calls OnExecuteTestsFinished again, with aborted false, once
			// communication ends.
			coverageTestsFinished = CoverageState == CoverageState.CommunicationStarted;
			if (coverageTestsFinished)
			{
				return;
			}
			// With several projects under coverage, the executor stays Active until all of them
			// are done, and until then the service stays in TestsStarted.
			coverageExecutor.Finished(aborted);
			if (coverageExecutor.Active)
			{
				return;
			}
			// The reset runs on the main thread. The state goes back to Pending, the counters are
			// cleared, and any results still buffered in _ExecutedTests are flushed before the
			// buffer is dropped, so the last results are shown before ExecuteTestsFinished is
			// raised.
			InvokeInMainThread((state) =>
			{
				_ServiceState = TestServiceState.Pending;
				_TestsRunned = 0;
				_TotalTestCount.Clear();
				OnTestsExecuted(_ExecutedTests);
				_ExecutedTests = null;
				OutputFeedback.WriteFinishTestMessage(aborted);
				AssemblySearcher.ClearCache();
				if (ExecuteTestsFinished != null)
				{
					ExecuteTestsFinished();
				}
				foreach (TextDocument textDoc in CodeRush.Documents.AllTextDocuments)
				{
					textDoc.UpdateAdornments();
				}
			});
			// Only a run that ended normally is reported to the runner helper; an abort has
			// already called TestRunner.Abort.
			if (!aborted)
			{
				TestRunner.OnFinished();
			}
			// A full solution search that was requested during the run, through the Tests
			// property, starts here once the run is over.
			if (_NeedSearchAllTests)
			{
				FindTestsInSolutionIfNeeded(false);
			}
		}

		public void OnExecuteTestsStarted()
		{
			InvokeInMainThread((state) =>
			{
				OutputFeedback.WriteStartTestMessage();
				if (ExecuteTestsStarted != null)
				{
					ExecuteTestsStarted();
				}
			});
		}

		private void OnTestsCleared()
		{
			if (TestsCleared == null)
			{
				return;
			}
			try
			{
				TestsCleared();
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
		}

		/// <summary>
		/// Null or empty collections raise nothing; a subscriber exception is logged instead of
		/// propagated, as in the other On* wrappers here.
		/// </summary>
		private void OnTestsAdded(TestMethodCollection tests)
		{
			if (TestsAdded == null || tests == null || tests.Count == 0)
			{
				return;
			}
			try
			{
				TestsAdded(tests);
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
		}

		private void OnTestsRemoved(TestMethodCollection tests)
		{
			if (TestsRemoved == null || tests == null || tests.Count == 0)
			{
				return;
			}
			try
			{
				TestsRemoved(tests);
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
		}

		private void OnTestsReset(TestMethodCollection tests)
		{
			if (tests == null || tests.Count == 0)
			{
				return;
			}
			try
			{
				if (TestsReset != null)
				{
					TestsReset(tests);
				}
				// Adornments are refreshed even when no one listens, so status tiles drop their
				// old results after a reset.
				CodeRush.Adornments.RefreshAll();
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
		}

		private void OnTestExecuted(TestMethod test, TestResult result, bool wasPending)
		{
			if (test == null || result == null)
			{
				return;
			}
			// Only results for tests that were Pending before this result count toward progress,
			// and only while a run is started.
			if (wasPending && ServiceState == TestServiceState.TestsStarted)
			{
				int totalCount = _TotalTestCount.Count;
				if (totalCount == 0)
				{
					totalCount = 1;
				}
				// Progress is taken after the increment and only pending tests count. With 50
				// expected, the 10th result gives 10 * 100 / 50 = 20%. A total of 0 is treated as
				// 1.
				int percentage = ++_TestsRunned * 100 / totalCount;
				if (percentage != _PercentageComplete)
				{
					_PercentageComplete = percentage;
					// A percentage above 100 is not reported. That happens when more pending
					// results arrive than were expected; with a total of 0 treated as 1, for
					// example, the second result gives 200.
					if (_PercentageComplete <= 100)
					{
						OnTestExecuteProgressChanged(_PercentageComplete);
					}
				}
			}
			try
			{
				OutputFeedback.WriteTestResult(test, result);
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
		}

		private void OnTestsExecuted(List<TestMethod> tests)
		{
			if (tests == null || tests.Count == 0)
			{
				return;
			}
			try
			{
				RepaintIfNeeded(tests);
				if (TestsExecuted != null)
				{
					TestsExecuted(tests);
				}
				// The list is emptied after the event, so a subscriber that keeps it must copy it.
				tests.Clear();
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
		}

		/// <summary>
		/// A linear search over all known tests that matches on native test and project; it returns
		/// null for a result whose test was never collected.
		/// </summary>
		internal TestMethod FindTestMethod(ExecutedNativeTest nativeTestItem)
		{
			foreach (TestMethod test in InternalTests)
			{
				if (test.EqualsTo(nativeTestItem.Test, nativeTestItem.Project))
				{
					return test;
				}
			}
			return null;
		}

		private void OnTestsExecuted(List<ExecutedNativeTest> executed)
		{
			if (executed == null)
			{
				return;
			}
			List<TestMethod> tests = new List<TestMethod>();
			foreach (ExecutedNativeTest executedTest in executed)
			{
				TestMethod test = FindTestMethod(executedTest);
				if (test == null)
				{
					continue;
				}
				// Reset runs before wasPending is read, so whatever status Reset leaves decides
				// whether this result counts toward progress.
				if (test.Status == TestStatus.FailedWithChanges ||
					test.Status == TestStatus.PassedWithChanges)
				{
					test.Reset();
				}
				bool wasPending = test.Status == TestStatus.Pending;
				test.SetResult(executedTest.Result);
				OnTestExecuted(test, executedTest.Result, wasPending);
				tests.Add(test);
			}
			OnTestsExecuted(tests);
			// Clearing the flag lets the next TestExecuteFinished queue a new flush. Results that
			// arrived in the meantime stay buffered for that flush or for the final one in
			// OnExecuteTestsFinished.
			lock (_ExecutedTestsLockObject)
			{
				_ExecutedTestsLocked = false;
			}
		}

		private void OnTestUpdated(TestMethod test)
		{
			if (TestUpdated == null)
			{
				return;
			}
			try
			{
				TestUpdated(test);
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
		}

		private void OnTestStartExecute(TestMethod test)
		{
			if (TestStartExecute == null || test == null)
			{
				return;
			}
			try
			{
				TestStartExecute(test);
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
		}

		private void OnTestExecuteProgressChanged(int percent)
		{
			try
			{
				OutputFeedback.UpdateFeedbackProgress(percent);
				if (TestExecuteProgressChanged != null)
				{
					TestExecuteProgressChanged(percent);
				}
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
		}

		/// <summary>
		/// Lets a subscriber adjust the external runner process; the args start from whether the
		/// last run was a debug run. Null means there is no subscriber or the subscriber threw.
		/// </summary>
		internal ExternalRunnerArgs OnSetupExternalProcess()
		{
			if (SetupExternalProcess == null)
			{
				return null;
			}
			try
			{
				ExternalRunnerArgs args = new ExternalRunnerArgs(_TestRunner.LastRunIsDebug);
				SetupExternalProcess(args);
				return args;
			}
			catch
			{
			}
			return null;
		}

		public void AbortTestRun()
		{
			if (ServiceState != TestServiceState.TestsStarted)
			{
				return;
			}
			// Coverage state is reset first so that OnExecuteTestsFinished(true) does not take the
			// deferred coverage path, and the executor is cleaned up before it is told the run
			// finished.
			CoverageState = CoverageState.NotCoverage;
			coverageExecutor.CleanUp();
			TestRunner.Abort();
			OnExecuteTestsFinished(true);
		}

		public void Execute()
		{
			ISolutionElement solution = CodeRush.Source.ActiveSolution;
			Execute(solution);
		}

		public void Execute(TestMethod method)
		{
			if (method == null)
			{
				return;
			}
			TestMethodCollection tests = new TestMethodCollection();
			tests.Add(method);
			Execute(tests);
		}

		public void Execute(TestMethodCollection tests)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(tests, filters);
			Execute(filters);
		}

		public void Execute(IMemberElement method)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(method, filters);
			Execute(filters);
		}

		public void Execute(INamespaceElement @namespace)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(@namespace, filters);
			Execute(filters);
		}

		public void Execute(ITypeElement type)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			// Empty parameters keep the type's full name unchanged, generic backtick suffix
			// included.
			GetTestFiltersByProject(type, string.Empty, filters);
			Execute(filters);
		}

		public void Execute(IProjectElement project)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(project, filters);
			Execute(filters);
		}

		public void Execute(ISolutionElement solution)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(solution, filters);
			Execute(filters);
		}

		public void Execute(IElement element)
		{
			ExecuteItemAtElement(element, false, false);
		}

		public void Execute(string category)
		{
			// A null category becomes the empty name, so a run still happens; Debug(string), by
			// contrast, returns on a null or empty category.
			if (category == null)
			{
				category = string.Empty;
			}
			Execute(new List<string>() { category });
		}

		public void Execute(IEnumerable<string> categories)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(categories, filters);
			Execute(filters);
		}

		public void Debug()
		{
			ISolutionElement solution = CodeRush.Source.ActiveSolution;
			Debug(solution);
		}

		public void Debug(TestMethod test)
		{
			if (test == null)
			{
				return;
			}
			TestMethodCollection tests = new TestMethodCollection();
			tests.Add(test);
			Debug(tests);
		}

		public void Debug(TestMethodCollection tests)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(tests, filters);
			Debug(filters);
		}

		public void Debug(IMemberElement method)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(method, filters);
			Debug(filters);
		}

		public void Debug(INamespaceElement @namespace)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(@namespace, filters);
			Debug(filters);
		}

		public void Debug(ITypeElement type)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(type, string.Empty, filters);
			Debug(filters);
		}

		public void Debug(IProjectElement project)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(project, filters);
			Debug(filters);
		}

		public void Debug(ISolutionElement solution)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(solution, filters);
			Debug(filters);
		}

		public void Debug(IElement element)
		{
			ExecuteItemAtElement(element, true, false);
		}

		public void Debug(string category)
		{
			if (string.IsNullOrEmpty(category))
			{
				return;
			}
			Debug(new List<string>() { category });
		}

		public void Debug(IEnumerable<string> categories)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(categories, filters);
			Debug(filters);
		}

		public void Coverage(ISolutionElement solution)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(solution, filters);
			Coverage(filters);
		}

		public void Coverage(IMemberElement method)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(method, filters);
			Coverage(filters);
		}

		public void Coverage(INamespaceElement @namespace)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(@namespace, filters);
			Coverage(filters);
		}

		public void Coverage(ITypeElement type)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(type, string.Empty, filters);
			Coverage(filters);
		}

		public void Coverage(IProjectElement project)
		{
			TestFiltersByProject filters = new TestFiltersByProject();
			GetTestFiltersByProject(project, filters);
			Coverage(filters);
		}

		public TestServiceState ServiceState
		{
			get
			{
				return _ServiceState;
			}
		}

		/// <summary>
		/// Reading this property has a side effect: it marks a full solution search as wanted and
		/// starts that search if the solution is parsed and no search has run yet.
		/// </summary>
		public TestMethodCollection Tests
		{
			get
			{
				_NeedSearchAllTests = true;
				FindTestsInSolutionIfNeeded(false);
				return InternalTests;
			}
		}

		internal CoverageState CoverageState
		{
			get
			{
				return coverageState;
			}
			// The setter completes a deferred finish: when the state reaches CommunicationEnded
			// after OnExecuteTestsFinished was postponed, the finish is posted to the main thread.
			set
			{
				coverageState = value;
				if (coverageState == CoverageState.CommunicationEnded && coverageTestsFinished)
				{
					_MainThreadContext.Post((state) =>
					{
						OnExecuteTestsFinished();
					}, null);
				}
			}
		}

		public string GetConsoleOutput()
		{
			if (consoleOutputSb == null)
			{
				return null;
			}
			return consoleOutputSb.ToString();
		}

		/// <summary>
		/// With a ConsoleTextOutput subscriber, the text is forwarded on the main thread and not
		/// kept. Otherwise it accumulates until GetConsoleOutput reads it or ClearOutputs drops it
		/// at the start of a run. Empty text is ignored.
		/// </summary>
		public void ConsoleOutput(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			if (ConsoleTextOutput != null)
			{
				InvokeInMainThread((state) =>
				{
					ConsoleTextOutput(text);
				});
				return;
			}
			if (consoleOutputSb == null)
			{
				consoleOutputSb = new StringBuilder();
			}
			consoleOutputSb.Append(text);
		}

		public string GetErrorOutput()
		{
			if (errorOutputSb == null)
			{
				return null;
			}
			return errorOutputSb.ToString();
		}

		/// <summary>
		/// Uses the same routing as ConsoleOutput, but for error text and the ErrorTextOutput
		/// event.
		/// </summary>
		public void ErrorOutput(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			if (ErrorTextOutput != null)
			{
				InvokeInMainThread((state) =>
				{
					ErrorTextOutput(text);
				});
				return;
			}
			if (errorOutputSb == null)
			{
				errorOutputSb = new StringBuilder();
			}
			errorOutputSb.Append(text);
		}

		public void LogException(Exception ex)
		{
			LogAgent.SendExceptionSync(ex);
			OutputFeedback.WriteException(ex);
		}

		/// <summary>
		/// Results are batched. The first result that arrives while no flush is pending takes the
		/// buffer, sets the flag and posts a flush; results arriving before that flush completes
		/// are only appended. If A, B and C arrive quickly, A is flushed alone, and B and C go out
		/// with the next result's flush or at run end.
		/// </summary>
		public void TestExecuteFinished(NativeTestMethod nativeTest, TestResult result, string project)
		{
			List<ExecutedNativeTest> executed = null;
			lock (_ExecutedTestsLockObject)
			{
				if (_ExecutedTests == null)
				{
					_ExecutedTests = new List<ExecutedNativeTest>();
				}
				_ExecutedTests.Add(new ExecutedNativeTest(nativeTest, result, project));
				if (_ExecutedTestsLocked)
				{
					return;
				}
				_ExecutedTestsLocked = true;
				executed = _ExecutedTests;
				_ExecutedTests = new List<ExecutedNativeTest>();
			}
			InvokeInMainThread((state) =>
			{
				OnTestsExecuted(executed);
			});
		}

		public void TestExecuteStarted(NativeTestMethod nativeTest, string project)
		{
			InvokeInMainThread((state) =>
			{
				// The lookup runs on the main thread; a test that is not in the list yields null,
				// which OnTestStartExecute ignores.
				OnTestStartExecute(InternalTests.FindByNativeTest(nativeTest, project));
			});
		}

		/// <summary>
		/// Custom items are appended to the tile context menu and tracked, so the menu's Opening
		/// handler can pass them the tile's element and tests; their Removed event untracks them.
		/// </summary>
		public ContextMenuItem CreateContextMenuItem()
		{
			System.Windows.Forms.ToolStripMenuItem menuItem = new System.Windows.Forms.ToolStripMenuItem();
			ctxTileMenu.Items.Add(menuItem);
			ContextMenuItem item = new ContextMenuItem(menuItem, ctxTileMenu);
			item.Removed += new ContextMenuItem.ContextMenuItemEventHandler(ContextMenuItem_Removed);
			_CustomItems.Add(item);
			return item;
		}

		private void ContextMenuItem_Removed(ContextMenuItem sender)
		{
			if (_CustomItems.Contains(sender))
			{
				_CustomItems.Remove(sender);
				sender.Removed -= new ContextMenuItem.ContextMenuItemEventHandler(ContextMenuItem_Removed);
			}
		}

		public void WriteLineToOutput(string text)
		{
			OutputFeedback.WriteLine(text);
		}
	}
}
