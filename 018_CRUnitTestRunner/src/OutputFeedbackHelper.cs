/*
 * Reports test runs in a dedicated output window pane and on the status bar. WriteStartTestMessage
 * clears the pane, starts the status bar animation, resets the set of executed tests and starts a
 * timer. WriteTestResult writes each result, or each leaf step, and records its test.
 * WriteFinishTestMessage stops the animation, counts passed, failed and ignored among the recorded
 * tests, and writes the summary, any framework notes and the duration. The pane, feedback and
 * timer are created lazily.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using EnvDTE;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;

namespace CR_UnitTestRunner
{
	class OutputFeedbackHelper
	{
		#region consts
		const string STR_ZenmeRixTest = "ZenmeRix test";
		#endregion
		EnvDTE.OutputWindowPane _ZenmeRixTestPane;
		IFeedback _Feedback;
		HighResolutionTimer _Timer;
		double _LastDuration;
		object _AnimationImage;
		/// <summary>
		/// Tests seen since the last start, stored as keys mapped to themselves; GetCounts consumes
		/// it and sets it to null.
		/// </summary>
		Hashtable _ExecutedTests;
		/// <summary>
		/// Set by ShowFrameworksNotFound, written once when a run finishes and then cleared.
		/// </summary>
		string _FrameworksNotFoundMessage;

		public OutputFeedbackHelper()
		{
		}

		#region Private methods

		/// <summary>
		/// Activates the output window and returns the pane with the fixed name, adding it when
		/// lookup by name throws; returns null when the window or its object is unavailable.
		/// </summary>
		private OutputWindowPane GetVSPane()
		{
			Window vsOutputWindow = CodeRush.ApplicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput);
			if (vsOutputWindow == null)
				return null;
			vsOutputWindow.Activate();
			OutputWindow outputWindow = vsOutputWindow.Object as OutputWindow;
			if (outputWindow == null)
				return null;
			try
			{
				return outputWindow.OutputWindowPanes.Item(STR_ZenmeRixTest);
			}
			catch
			{
				return outputWindow.OutputWindowPanes.Add(STR_ZenmeRixTest);
			}
		}

		/// <summary>
		/// Shows the message only when the status bar option is on and the message is non-empty;
		/// otherwise it clears any current message.
		/// </summary>
		private void UpdateFeedbackMessage(string message)
		{
			if (!UnitTestService.Options.ShowResultOnStatusBar || Feedback == null || string.IsNullOrEmpty(message))
			{
				if (Feedback != null)
					Feedback.ClearMessage();
				return;
			}
			Feedback.Message = message;
		}

		/// <summary>
		/// Counts through TestMethodCollection.GetCounts, honouring ProcessEveryTestStep. The
		/// finally block clears the executed set and sets it to null even on failure, so a run's
		/// counts can be read only once.
		/// </summary>
		private void GetCounts(out int passed, out int failed, out int ignored)
		{
			passed = 0;
			failed = 0;
			ignored = 0;
			try
			{
				if (_ExecutedTests == null || _ExecutedTests.Count == 0)
					return;
				int all;
				TestMethodCollection methods = new TestMethodCollection();
				foreach(TestMethod m in _ExecutedTests.Keys)
					methods.Add(m);
				methods.GetCounts(out all, out failed, out passed, out ignored, UnitTestService.Options.ProcessEveryTestStep);
			}
			finally
			{
				if (_ExecutedTests != null)
					_ExecutedTests.Clear();
				_ExecutedTests = null;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Returns null while UseOutputWindow is off, which makes every Write do nothing; the pane
		/// is looked up once and cached.
		/// </summary>
		public OutputWindowPane ZenmeRixTestPane
		{
			get
			{
				if (!UnitTestService.Options.UseOutputWindow)
					return null;
				if (_ZenmeRixTestPane == null)
					_ZenmeRixTestPane = GetVSPane();
				return _ZenmeRixTestPane;
			}
		}
		private IFeedback Feedback
		{
			get
			{
				if (_Feedback == null)
					_Feedback = new Feedback(IDEState.SolutionLoaded);
				return _Feedback;
			}
		}
		private HighResolutionTimer Timer
		{
			get
			{
				if (_Timer == null)
					_Timer = new HighResolutionTimer();
				return _Timer;
			}
		}
		#endregion

		public void WriteException(Exception ex)
		{
			if (ex == null)
				return;
			WriteLine("Exception:");
			WriteLine(string.Format("Message: {0}", ex.Message));
			WriteLine(string.Format("Source: {0}", ex.Source));
			WriteLine("StackTrace:");
			WriteLine(ex.StackTrace);
			if (ex.InnerException != null)
			{
				WriteLine("InnerException:");
				WriteException(ex.InnerException);
			}
		}

		/// <summary>
		/// Records the test, then writes either the whole result or, when ProcessEveryTestStep is
		/// set and the result has children, each leaf step recursively. Ignored results are skipped
		/// when OutputSuppressIgnored is set.
		/// </summary>
		public void WriteTestResult(TestMethod test, TestResult result)
		{
			if (test == null || test.TestResults == null || test.TestResults.Length == 0)
				return;
			if (_ExecutedTests == null)
				_ExecutedTests = new Hashtable();
			if (!_ExecutedTests.Contains(test))
				_ExecutedTests.Add(test, test);
			if (!UnitTestService.Options.ProcessEveryTestStep || result.Children == null || result.Children.Length == 0)
			{
				if (UnitTestService.Options.OutputSuppressIgnored && result.Status == TestStatus.Ignored)
					return;
				Write(result.GetOutputMessage(test.Name));
				return;
			}
			foreach(TestResult one in result.Children)
				WriteTestResult(one, test.Name);
		}

		private void WriteTestResult(TestResult result, string testName)
		{
			if (!UnitTestService.Options.ProcessEveryTestStep || result.Children == null || result.Children.Length == 0)
			{
				if (UnitTestService.Options.OutputSuppressIgnored && result.Status == TestStatus.Ignored)
					return;
				Write(result.GetOutputMessage(testName));
				return;
			}
			foreach (TestResult one in result.Children)
				WriteTestResult(one, testName);
		}

		public void WriteStartTestMessage()
		{
			UpdateFeedbackMessage("Testing started");
			Animation(AnimationConstants.Standard);
			if (ZenmeRixTestPane != null)
			{
				ZenmeRixTestPane.Clear();
				ZenmeRixTestPane.Activate();
				WriteLine("Testing started:");
				WriteLine(string.Empty);
			}

			if (_ExecutedTests != null)
				_ExecutedTests.Clear();
			_ExecutedTests = new Hashtable();
			_Timer = HighResolutionTimer.StartNew();
		}

		/// <summary>
		/// Example: with nothing recorded and no framework notes, the message becomes 'No tests
		/// found.'; with notes it becomes empty, so the status bar is cleared and a blank line
		/// precedes the notes. An aborted run keeps the counts message after the abort line.
		/// </summary>
		public void WriteFinishTestMessage(bool aborted)
		{
			AnimationStop();
			if(Feedback != null)
				Feedback.ClearProgress();

			int passed;
			int failed;
			int ignored;
			GetCounts(out passed, out failed, out ignored);

			string message = string.Format("Passed: {0}, Failed: {1}, Ignored: {2}", passed, failed, ignored);
			bool frameworkNotFoundExist = !string.IsNullOrEmpty(_FrameworksNotFoundMessage);
			if (aborted)
				WriteLine("Test execution has aborted.");
			else if (passed == 0 && failed == 0 && ignored == 0)
				message = !frameworkNotFoundExist ? "No tests found." : string.Empty;
			UpdateFeedbackMessage(message);

			WriteLine(message);
			if (frameworkNotFoundExist)
				WriteLine(_FrameworksNotFoundMessage);
			_FrameworksNotFoundMessage = string.Empty;

			Timer.Stop();
			// The duration is kept after stopping, so LastDuration stays readable once the run has
			// ended.
			_LastDuration = Timer.Duration;
			WriteLine(string.Format("Duration : {0}", Timer.Duration));
		}

		/// <summary>
		/// Values of 100 or more clear the progress bar; smaller values are shown out of 100.
		/// </summary>
		public void UpdateFeedbackProgress(int percentComplete)
		{
			if (Feedback == null)
				return;
			if (percentComplete >= 100)
				Feedback.ClearProgress();
			else
				Feedback.UpdateProgress(percentComplete, 100);
		}

		public void CleanUp()
		{
			_ZenmeRixTestPane = null;
			_Feedback = null;
			if (_Timer != null)
				_Timer.Stop();
			_Timer = null;

			AnimationStop();
		}

		/// <summary>
		/// Stops any running animation first, then starts the given one; the boxed Int16 is kept so
		/// AnimationStop can pass the same object to stop it.
		/// </summary>
		public void Animation(AnimationConstants animation)
		{
			AnimationStop();
			_AnimationImage = (Int16)animation;
			VisualStudioServices.VsStatusbar.Animation(1, ref _AnimationImage);
		}

		private void AnimationStop()
		{
			if (_AnimationImage == null)
				return;
			VisualStudioServices.VsStatusbar.Animation(0, ref _AnimationImage);
			_AnimationImage = null;
		}

		public void WriteLine(string format, params object[] args)
		{
			WriteLine(string.Format(format, args));
		}

		public void WriteLine(string text)
		{
			Write(text + Environment.NewLine);
		}

		/// <summary>
		/// Empty text or a missing pane makes this do nothing.
		/// </summary>
		public void Write(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;
			if (ZenmeRixTestPane == null)
				return;
			ZenmeRixTestPane.OutputString(text);
		}

		/// <summary>
		/// Replaces the note with one line per provider; null leaves it empty.
		/// </summary>
		public void ShowFrameworksNotFound(List<UnitTestProvider> providers)
		{
			_FrameworksNotFoundMessage = string.Empty;
			if (providers == null)
				return;
			StringBuilder message = new StringBuilder();
			foreach (UnitTestProvider one in providers)
				message.AppendFormat("Physical path to the '{0}' testing framework is not found.\r\n", one.DisplayName);
			_FrameworksNotFoundMessage = message.ToString();
		}

		public double LastDuration { get { return _LastDuration; } }
	}
}
