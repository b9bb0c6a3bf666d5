/*
 * Connects an NUnit run to CodeRush, with one object acting as both NUnit's event listener and its
 * test filter. The filter side wraps each CodeRush filter in its NUnit counterpart and passes a
 * test when any wrapped filter does. An explicit test is reported as not run and skipped unless
 * every wrapped filter is a method or tests filter that matches it. The listener side maps each
 * finished test back to its NativeTestMethod by full name and converts NUnit results, including
 * parsed expected and actual values. It also forwards console output and exceptions.
 */
namespace CR_NUnitTesting
{
	using System;
	using System.Collections.Generic;
	using NUnit.Core;
	using NUnit.Core.Filters;
	using System.Reflection;
	using System.Text.RegularExpressions;
	using DevExpress.CodeRush.Core.Testing;
	using System.Collections;
	using ITestFilter = NUnit.Core.ITestFilter;
	using TestResult = NUnit.Core.TestResult;

	[Serializable]
	public class NUnitListener : MarshalByRefObject, EventListener, ITestFilter
	{
		/// <summary>
		/// Captures a leading message, an expected value after an "Expected" label on a later line,
		/// and an actual value after a "was" label on a following line. The line breaks must be
		/// CRLF, and case is ignored.
		/// </summary>
		Regex _MessageRegex = new Regex(@"((?<message>[\s\S]*)(\r\n[\s\S]*)Expected[^:]*:\s*(?<expected>[\s\S]*)\r\n[\s\S]*was[^:]*:\s*(?<was>[^\n^\r]*))", RegexOptions.IgnoreCase);

		IEnumerable<NativeTestMethod> _Tests;
		IUnitTestExecuteListener _Listener;
		List<ITestFilter> _Filters;
		ExecuteTestData _Data;

		/// <summary>
		/// data.Filters must not be null, because WrapFilters enumerates it.
		/// </summary>
		public NUnitListener(ExecuteTestData data, IEnumerable<NativeTestMethod> tests)
		{
			_Listener = data.Listener;
			_Filters = WrapFilters(data.Filters);
			_Tests = tests;
			_Data = data;
		}

		/// <summary>
		/// Failure is checked before ignored, and ignored before success. Anything else becomes
		/// NotRun, and a null result gives NoHandled.
		/// </summary>
		TestStatus GetStatus(TestCaseResult result)
		{
			if (result == null)
				return TestStatus.NoHandled;
			if (result.IsFailure == true)
				return TestStatus.Failed;
			if (result.Test.RunState == NUnit.Core.RunState.Ignored || result.RunState == NUnit.Core.RunState.Ignored)
				return TestStatus.NotRun;
			if (result.IsSuccess == true)
				return TestStatus.Passed;
			else
				return TestStatus.NotRun;
		}

		private List<ITestFilter> WrapFilters(IEnumerable<DevExpress.CodeRush.Core.Testing.ITestFilter> filters)
		{
			List<ITestFilter> list = new List<ITestFilter>();
			foreach (DevExpress.CodeRush.Core.Testing.ITestFilter filter in filters)
				list.Add(WrapFilter(filter));
			return list;
		}

		/// <summary>
		/// Each cast assumes the FilterType matches the filter's concrete class. An unknown filter
		/// type becomes the empty filter.
		/// </summary>
		ITestFilter WrapFilter(DevExpress.CodeRush.Core.Testing.ITestFilter filter)
		{
			switch (filter.FilterType)
			{
				case TestFilterType.Method:
					return new MethodFilter((MethodTestFilter)filter);
				case TestFilterType.Namespace:
					return new FullNameFilter(((NamespaceTestFilter)filter).NamespaceName);
				case TestFilterType.Tests:
					return new TestFilter((TestsTestFilter)filter);
				case TestFilterType.Type:
					return new TypeFilter((TypeTestFilter)filter);
				case TestFilterType.Category:
					return new CategoryFilter((CategoryTestFilter)filter);
				default:
					return TestFilter.Empty;
			}
		}

		void IgnoreExplicitTest(ITest test)
		{
			TestExecuteFinished(test, new DevExpress.CodeRush.Core.Testing.TestResult(TestStatus.NotRun, "Explicit"));
		}

		/// <summary>
		/// Searches the collected methods for a NativeKey equal to the NUnit full name and reports
		/// only the first match. A result for a test with no collected method is dropped.
		/// </summary>
		void TestExecuteFinished(ITest test, DevExpress.CodeRush.Core.Testing.TestResult testResult)
		{
			foreach (NativeTestMethod method in _Tests)
				if (method.NativeKey == test.TestName.FullName)
				{
					_Listener.TestExecuteFinished(method, testResult, _Data.ProjectName);
					return;
				}
		}

		private AssertResult GetAssertResult(string text)
		{
			if (String.IsNullOrEmpty(text))
				return null;
			Match match = _MessageRegex.Match(text);
			if (match == null || match.Success == false)
				return null;
			// Escaped \r\n sequences written as text are turned into real newlines in each
			// captured part.
			string expected = match.Result("${expected}").Replace("\\r\\n", Environment.NewLine);
			string actual = match.Result("${was}").Replace("\\r\\n", Environment.NewLine);
			string message = match.Result("${message}").Replace("\\r\\n", Environment.NewLine);
			return new AssertResult(message, expected, actual);
		}

		#region EventListener Members

		/// <summary>
		/// Returning null gives the remoting proxy an unlimited lease, so the listener stays
		/// reachable across AppDomains for a long run.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public void RunFinished(Exception exception)
		{
			if (_Listener != null)
				_Listener.LogException(exception);
		}

		public void RunFinished(TestResult result)
		{ }

		public void RunStarted(string name, int testCount)
		{ }

		public void SuiteStarted(TestName testName)
		{ }

		public void TestStarted(TestName testName)
		{ }

		public void RunFinished(TestResult[] results)
		{ }

		public void SuiteFinished(TestSuiteResult result)
		{
			// Writes only fixture-level failures that carry a message, and leaves out failures
			// raised in teardown.
			if (result.Test.TestType == "Test Fixture")
				if (result.IsFailure == true && !String.IsNullOrEmpty(result.Message) && result.FailureSite != FailureSite.TearDown)
				{
					_Listener.WriteLineToOutput("TestFixture failed: " + result.Message);
					_Listener.WriteLineToOutput(result.StackTrace);
				}
		}

		public void TestFinished(TestCaseResult result)
		{
			if (_Listener == null)
				return;
			// When the message parses as an assertion, its parts go into AssertResult and the
			// plain message is left empty.
			AssertResult assertResult = GetAssertResult(result.Message);
			string message = assertResult != null ? String.Empty : result.Message;
			DevExpress.CodeRush.Core.Testing.TestResult testResult = new DevExpress.CodeRush.Core.Testing.TestResult(GetStatus(result), message);
			testResult.AssertResult = assertResult;
			testResult.SetStackTrace(result.StackTrace);
			testResult.Duration = result.Time;
			TestExecuteFinished(result.Test, testResult);
		}

		public void TestOutput(TestOutput testOutput)
		{
			if (_Listener == null)
				return;
			if (testOutput.Type == TestOutputType.Out)
				_Listener.ConsoleOutput(testOutput.Text);
			else
				_Listener.ErrorOutput(testOutput.Text);
		}

		public void UnhandledException(Exception exception)
		{
			if (_Listener == null)
				return;
			_Listener.LogException(exception);
		}

		#endregion

		#region TestFilter Members

		public bool IsEmpty
		{
			get { return false; }
		}

		/// <summary>
		/// True when any wrapped filter matches, and false when there are no filters.
		/// </summary>
		public bool Match(ITest test)
		{
			foreach (ITestFilter filter in _Filters)
				if (filter.Match(test))
					return true;
			return false;
		}

		public bool Pass(ITest test)
		{
			// This explicit check runs before the pass loop, so an explicit test is reported
			// through IgnoreExplicitTest as soon as NUnit asks whether it passes. With no wrapped
			// filters, nothing is reported and the loop below returns false.
			if (!(test is TestFixture) && test.RunState == RunState.Explicit)
			{
				bool explicitTest = false;
				foreach (ITestFilter filter in _Filters)
					if (!(filter is MethodFilter && filter.Match(test)) && !(filter is TestFilter && filter.Match(test)))
					{
						explicitTest = true;
						break;
					}
				if (explicitTest)
				{
					IgnoreExplicitTest(test);
					return false;
				}
			}
			foreach (ITestFilter filter in _Filters)
				if (filter.Pass(test))
					return true;
			return false;
		}
		#endregion
	}
}
