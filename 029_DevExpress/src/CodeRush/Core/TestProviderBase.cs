/*
 * Finds test methods on a target component by reflection and runs them, one at a time, either
 * synchronously or with a completion callback. Setting Target scans the component's public
 * instance methods into _Tests and picks up setup and teardown methods. Each run goes InvokeTest
 * then EndTest: setup, start events, the reflected call, then end events, teardown and a Succeeded
 * or Failed outcome. Exceptions are matched against the test's expected exception types and
 * otherwise written to _TestLogs. While a test runs, it is held in the static _CurrentTest and
 * registered with CodeRush.Test; EndTest clears both.
 */
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace DevExpress.CodeRush.Core
{
	public abstract class TestProviderBase : ProviderBase
	{
		/// <summary>
		/// Component whose public instance methods are scanned for tests; it is also the instance
		/// those methods are invoked on.
		/// </summary>
		protected Component _TestTarget;
		protected TestInfoCollection _Tests;
		protected TestLogs _TestLogs;
		/// <summary>
		/// Only the first setup method found is kept; later matches are ignored.
		/// </summary>
		protected MethodInfo _SetUpMethod;
		protected MethodInfo _TearDownMethod;

		/// <summary>
		/// Static, so it is shared by every provider instance; it is non-null only between
		/// InvokeTest and EndTest.
		/// </summary>
		protected static TestInfo _CurrentTest;

		/// <summary>
		/// Handle this event if you want to do something on test run starting.
		/// </summary>
		[Description("Handle this event if you want to do something on test run starting.")]
		[Category("Test")]
		public event EventHandler TestRunStarting;

		/// <summary>
		/// This event is raised on testing.
		/// </summary>
		[Description("This event is raised on testing.")]
		[Category("Test")]
		public event TestEventHandler Testing;

		/// <summary>
		/// This event is raised when a test is done.
		/// </summary>
		[Description("This event is raised when a test is done.")]
		[Category("Test")]
		public event TestEventHandler Tested;

		/// <summary>
		/// This event is raised when a test is failed.
		/// </summary>
		[Description("This event is raised when a test is failed.")]
		[Category("Test")]
		public event TestEventHandler Failed;

		/// <summary>
		/// Handle this event if you want to do something on test run ending.
		/// </summary>
		[Description("Handle this event if you want to do something on test run ending.")]
		[Category("Test")]
		public event EventHandler TestRunEnding;

		/// <summary>
		/// Handle this optional event if you want to restrict your test to
		/// one or more programming languages. If you do not handle this
		/// event, CodeRush makes your test available in all programming languages.
		/// </summary>
		[Description("Handle this optional event if you want to restrict your test to"
		+ " one or more programming languages. If you do not handle this"
		+ " event, CodeRush makes your test available in all programming languages.")]
		[Category("CodeRush")]
		public event LanguageSupportedEventHandler LanguageSupported;

		public TestProviderBase() : base()
		{
			InitializeComponent();
			_TestLogs = new TestLogs();
			_Tests = new TestInfoCollection();
		}

		/// <summary>
		/// Automatically adds itself to the provided container.
		/// </summary>
		/// <param name="container"></param>
		public TestProviderBase(IContainer container) : base()
		{
			// The component joins the container before its own fields are initialized.
			container.Add(this);
			InitializeComponent();
			_TestLogs = new TestLogs();
			_Tests = new TestInfoCollection();
		}

		#region Component Designer generated code
		private System.ComponentModel.Container components = null;

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		private void InvokeTest(TestInfo testInfo)
		{
			InvokeTest(testInfo, null);
		}

		/// <summary>
		/// The log's active name is set to the test name before setup, so output from setup and
		/// from the test itself is written under that test. The callback only travels in the event
		/// args. This method never ends the test, so the caller or the asynchronous path must call
		/// EndTest.
		/// </summary>
		private void InvokeTest(TestInfo testInfo, AsyncTestCompleteCallback callback)
		{
			_CurrentTest = testInfo;
			CodeRush.Test.SetRunningTest(testInfo);
			_TestLogs.ActiveLogName = testInfo.Name;

			SetUp(testInfo);

			OnTestRunStarting();
			testInfo.State = TestState.Running;
			OnTesting(testInfo);

			TestEventArgs eventArgs = GetTestEventArgs(testInfo);
			eventArgs.AsyncTestCompleteCallback = callback;

			// The test method must take two arguments, the provider and the event args. Reflection
			// wraps anything it throws in an outer exception, which is why ProcessThrownException
			// looks at InnerException.
			testInfo.Method.Invoke(_TestTarget, new object[] { this, eventArgs });
		}

		/// <summary>
		/// Returns true only when the state is Succeeded after teardown.
		/// </summary>
		private bool EndTest(TestInfo testInfo)
		{
			OnTestRunEnding();
			TearDown(testInfo);

			// This is read after TearDown, so a TestException raised in teardown still turns the
			// result to failed.
			bool result = (testInfo.State == TestState.Succeeded);
			if (result)
				OnTested(testInfo);
			else
				OnFailed(testInfo);

			_CurrentTest = null;
			CodeRush.Test.ResetRunningTest();
			return result;
		}

		/// <summary>
		/// Only the inner exception is compared, by exact full type name, so derived types don't
		/// match. For example, if the test expects System.ArgumentException and the method throws
		/// System.ArgumentNullException, the names differ and the test fails. An exception with no
		/// inner exception always fails the test.
		/// </summary>
		private void ProcessThrownException(TestInfo testInfo, Exception ex)
		{
			bool expected = false;
			if (ex.InnerException != null)
			{
				string[] expectedExceptions = testInfo.GetExpectedExceptions();
				if (expectedExceptions.Length > 0)
				{
					string exceptionType = ex.InnerException.GetType().FullName;
					foreach (string testExceptionType in expectedExceptions)
					{
						if (testExceptionType == exceptionType)
						{
							expected = true;
							testInfo.State = TestState.Succeeded;
							break;
						}
					}
				}
			}
			if (!expected)
			{
				testInfo.State = TestState.Failed;
				if (ex.InnerException != null)
					_TestLogs.WriteException(ex.InnerException);
				else
					_TestLogs.WriteException(ex);
			}
		}

		/// <summary>
		/// Classification follows a fixed priority: setup, then test, then teardown, so a method
		/// counted as setup is never also added as a test. _Tests and the setup and teardown fields
		/// are not cleared here.
		/// </summary>
		private void LoadTargetTests()
		{
			if (_TestTarget == null)
			  return;
			Type targetType = _TestTarget.GetType();
			MethodInfo[] methods = targetType.GetMethods(BindingFlags.Public | BindingFlags.Instance);
			foreach (MethodInfo methodInfo in methods)
			{
				if (TestInfo.IsSetUpMethod(methodInfo))
				{
					if (_SetUpMethod == null)
						_SetUpMethod = methodInfo;
				}
				else if (TestInfo.IsTestMethod(methodInfo))
				{
					TestInfo testInfo = new TestInfo(this, methodInfo);
					_Tests.Add(testInfo);
				}
				else if (TestInfo.IsTearDownMethod(methodInfo))
				{
					if (_TearDownMethod == null)
						_TearDownMethod = methodInfo;
				}
			}
		}

		/// <summary>
		/// Runs the action once, after waitTime on a Win32 timer, then finishes the test: Succeeded
		/// or exception processing, then EndTest, then the callback. The action is called directly,
		/// not through reflection, so its exceptions reach ProcessThrownException unwrapped.
		/// </summary>
		internal void RunAsyncTestAction(TestInfo testInfo, int waitTime, AsyncTestAction action, AsyncTestCompleteCallback callback)
		{
			Assert.IsNotNull(action);

			DevExpress.CodeRush.Win32.Timer timer = new DevExpress.CodeRush.Win32.Timer(waitTime);
			EventHandler timerEvent = null;
			// The handler removes itself and stops the timer on the first tick so that the action,
			// EndTest and the callback run once per call.
			timerEvent = delegate (object sender, EventArgs e)
			 {
				 timer.Enabled = false;
				 if (timerEvent != null)
					 timer.Tick -= timerEvent;
				 try
				 {
					 action();
					 testInfo.State = TestState.Succeeded;
				 }
				 catch (Exception exception)
				 {
					 ProcessThrownException(testInfo, exception);
				 }
				 finally
				 {
					 EndTest(testInfo);
					 callback();
				 }
			 };

			timer.Tick += timerEvent;
			timer.Enabled = true;
		}

		public virtual TestInfo GetTest(int i)
		{
			return _Tests[i];
		}

		/// <summary>
		/// Puts every known test back to Pending before a run.
		/// </summary>
		public virtual void InitializeTests()
		{
			foreach (TestInfo testInfo in _Tests)
				testInfo.State = TestState.Pending;
		}

		public virtual void FinilizeTests()
		{
		}

		/// <summary>
		/// Extracts the test's embedded file from the target's assembly into its temp folder and
		/// records the full path for the test and for TearDown. Errors are only logged, so the test
		/// still runs after a failed setup.
		/// </summary>
		protected virtual void SetUp(TestInfo testInfo)
		{
			try
			{
				if (testInfo != null && testInfo.UsesTestFile)
				{
					string testFileName = testInfo.GetTestFileName();
					string manifestPath = testInfo.GetManifestPath();
					string tempFolder = testInfo.GetTempPath();
					Type targetType = testInfo.Provider.Target.GetType();

					CodeRush.Test.ExtractTestFile(targetType.Assembly, tempFolder, manifestPath, testFileName);
					testInfo.TestFilePath = Path.Combine(tempFolder, testFileName);
				}

				if (_SetUpMethod != null)
					_SetUpMethod.Invoke(_TestTarget, null);
			}
			catch (Exception e)
			{
				if (e.InnerException != null)
					_TestLogs.WriteException(e.InnerException);
				else
					_TestLogs.WriteException(e);
			}
		}

		/// <summary>
		/// The teardown method runs before the test file is deleted. If the teardown method throws,
		/// deletion is skipped because both share one try block. Only an inner TestException marks
		/// the test failed; other errors are only logged.
		/// </summary>
		protected virtual void TearDown(TestInfo testInfo)
		{
			try
			{
				if (_TearDownMethod != null)
					_TearDownMethod.Invoke(_TestTarget, null);

				if (testInfo.UsesTestFile)
					CodeRush.Test.DeleteTestFile(testInfo.TestFilePath);
			}
			catch (Exception e)
			{
				if (e.InnerException != null)
					_TestLogs.WriteException(e.InnerException);
				else
					_TestLogs.WriteException(e);

				if (e.InnerException is TestException)
					testInfo.State = TestState.Failed;
			}
		}

		/// <summary>
		/// When the test can't run, the callback fires at once. When InvokeTest returns normally,
		/// the test stays open until something such as RunAsyncTestAction calls EndTest and the
		/// callback.
		/// </summary>
		public virtual void RunAsyncTest(TestInfo testInfo, AsyncTestCompleteCallback callback)
		{
			if (testInfo == null || !testInfo.CanBeRun)
			{
				callback();
				return;
			}

			try
			{
				InvokeTest(testInfo, callback);
			}
			catch (Exception ex)
			{
				ProcessThrownException(testInfo, ex);
				EndTest(testInfo);
				callback();
			}
		}

		/// <summary>
		/// Returns false, without changing state, for a null test or one that can't run. The test
		/// is marked Succeeded only when the reflected call returns; a throw goes through
		/// ProcessThrownException instead. EndTest sits in its own try block, so a throwing event
		/// handler or teardown can't escape, and the result then stays false.
		/// </summary>
		public virtual bool RunTest(TestInfo testInfo)
		{
			if (testInfo == null)
				return false;

			if (!testInfo.CanBeRun)
				return false;

			bool result = false;
			try
			{
				InvokeTest(testInfo);
				testInfo.State = TestState.Succeeded;
			}
			catch (Exception ex)
			{
				ProcessThrownException(testInfo, ex);
			}
			finally
			{
				try
				{
					result = EndTest(testInfo);
				}
				catch (Exception ex)
				{
					ProcessThrownException(testInfo, ex);
				}
			}
			return result;
		}

		/// <summary>
		/// Runs every test synchronously in index order. The outcomes are kept only in each test's
		/// state and in the Tested and Failed events.
		/// </summary>
		public void RunAllTests()
		{
			for (int i = 0; i < _Tests.Count; i++)
				RunTest(_Tests[i]);
		}

		public void Log(string text)
		{
			_TestLogs.Write(text);
		}

		public void Log(string format, params object[] args)
		{
			_TestLogs.Write(string.Format(format, args));
		}

		public void Log(params object[] args)
		{
			_TestLogs.Write(string.Format("{0}", args));
		}

		/// <summary>
		/// With a handler attached, Handled starts as true, so the handler must clear it to reject
		/// a language. Without a handler, the result is whatever GetLanguageSupportedArgs set.
		/// </summary>
		public override bool IsLanguageSupported(string aLanguageID)
		{
			LanguageSupportedEventArgs args = GetLanguageSupportedArgs(aLanguageID);
			if (LanguageSupported != null)
			{
				args.Handled = true;
				LanguageSupported(args);
			}
			return args.Handled;
		}

		/// <summary>
		/// Each call creates fresh args, so event handlers and the test method never share one
		/// instance.
		/// </summary>
		protected TestEventArgs GetTestEventArgs(TestInfo info)
		{
			return new TestEventArgs(info);
		}

		protected virtual void OnTestRunStarting()
		{
			if (TestRunStarting != null)
				TestRunStarting(this, new EventArgs());
		}

		protected virtual void OnTesting(TestInfo aTestInfo)
		{
			if (Testing != null)
				Testing(this, GetTestEventArgs(aTestInfo));
		}

		protected virtual void OnTested(TestInfo aTestInfo)
		{
			if (Tested != null)
				Tested(this, GetTestEventArgs(aTestInfo));
		}

		protected virtual void OnFailed(TestInfo aTestInfo)
		{
			if (Failed != null)
				Failed(this, GetTestEventArgs(aTestInfo));
		}

		protected virtual void OnTestRunEnding()
		{
			if (TestRunEnding != null)
				TestRunEnding(this, new EventArgs());
		}

		/// <summary>
		/// Gets or sets test group target.
		/// </summary>
		[Description("Gets or sets test group target.")]
		[Category("ZenmeRix")]
		public System.ComponentModel.Component Target
		{
			get { return _TestTarget; }
			set
			{
				// Assigning a target immediately scans it for tests.
				_TestTarget = value;
				LoadTargetTests();
			}
		}

		[Browsable(false)]
		public TestInfoCollection Tests { get { return _Tests; } }

		[Browsable(false)]
		public TestLogs TestLogs { get { return _TestLogs; } }

		protected internal override string ExtensionCategory { get { return "Test"; } }

		[Obsolete("Use CodeRush.Test.RunningTest instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public static TestInfo CurrentTest { get { return TestProviderBase._CurrentTest; } }
		/// <summary>
		/// Forwards to Target, so setting it also loads tests.
		/// </summary>
		[Obsolete("Use Target instead."), EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets test group target."), Category("CodeRush")]
		public System.ComponentModel.Component TestTarget { get { return Target; } set { Target = value; } }
	}
}
