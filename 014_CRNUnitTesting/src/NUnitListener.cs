/*
 * Bridges an NUnit run to the host. The constructor copies the collected descriptors and converts
 * each host filter into an NUnit filter. During the run NUnit asks Pass and IsExplicitMatch which
 * tests to run and reports each finished test to TestFinished. That method converts the result,
 * splitting expected and actual values out of assertion messages, and forwards it for tests found
 * by Id. Results for suites, which were never collected, are dropped.
 */
using System;
using System.Collections.Generic;

using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;

using DevExpress.CodeRush.Core.Testing;
using System.Text.RegularExpressions;

using ITestFilter = NUnit.Framework.Interfaces.ITestFilter;
using TestStatus = DevExpress.CodeRush.Core.Testing.TestStatus;
using TestResult = DevExpress.CodeRush.Core.Testing.TestResult;

namespace CR_NUnitTesting
{
	public class NUnitListener : ITestListener, ITestFilter, IXmlNodeBuilder
	{
		#region Members
		private ExecuteTestData _Data;
		private IEnumerable<ITestFilter> _Filters;
		private IUnitTestExecuteListener _Listener;
		private Dictionary<string, NativeTestMethod> _Tests;

		/// <summary>
		/// Splits an assertion message, case-insensitively, into the text before a line containing
		/// Expected, the expected value, and the value after "was"; for the CRLF-separated lines
		/// "Values differ", "  Expected: 5", "  But was:  3" it yields message "Values differ",
		/// expected "5", was "3". Text with no line break before Expected does not match.
		/// </summary>
		Regex _MessageRegex = new Regex(@"((?<message>[\s\S]*)(\r\n[\s\S]*)Expected[^:]*:\s*(?<expected>[\s\S]*)\r\n[\s\S]*was[^:]*:\s*(?<was>[^\n^\r]*))", RegexOptions.IgnoreCase);
		#endregion
		public NUnitListener(ExecuteTestData data, IDictionary<string, NativeTestMethod> tests)
		{
			_Tests = new Dictionary<string, NativeTestMethod>(tests);
			_Listener = data.Listener;
			_Filters = WrapFilters(data.Filters);
			_Data = data;
		}

		#region Assert
		private AssertResult GetAssertResult(string text)
		{
			if (string.IsNullOrEmpty(text))
				return null;

			Match match = _MessageRegex.Match(text);

			if (match == null || !match.Success)
				return null;

			// Literal backslash-r-backslash-n sequences in the text become real line breaks.
			string expected = match.Result("${expected}").Replace(@"\r\n", "\r\n");
			string was = match.Result("${was}").Replace(@"\r\n", "\r\n");

			return new AssertResult(match.Result("${message}").Replace(@"\r\n", "\r\n"), expected, was);
		}
		#endregion

		/// <summary>
		/// Inconclusive counts as failed; null and any status not listed come back as Cancelled.
		/// </summary>
		private TestStatus GetStatus(ITestResult result)
		{
			if (result == null)
				return TestStatus.Cancelled;
			switch (result.ResultState.Status)
			{
				case NUnit.Framework.Interfaces.TestStatus.Skipped:
					return TestStatus.Skipped;
				case NUnit.Framework.Interfaces.TestStatus.Passed:
					return TestStatus.Passed;
				case NUnit.Framework.Interfaces.TestStatus.Inconclusive:
				case NUnit.Framework.Interfaces.TestStatus.Failed:
					return TestStatus.Failed;
			}
			return TestStatus.Cancelled;
		}

		#region TestExecuteFinished
		private void TestExecuteFinished(ITest test, TestResult testResult)
		{
			NativeTestMethod unitTest;
			if (_Tests.TryGetValue(test.Id, out unitTest))
				_Listener.TestExecuteFinished(unitTest, testResult, _Data.ProjectName);
		}
		#endregion

		#region Filter Wrapping
		private ITestFilter WrapFilter(DevExpress.CodeRush.Core.Testing.ITestFilter filter)
		{
			switch (filter.FilterType)
			{
				case TestFilterType.Method:
					return new MethodFilter((MethodTestFilter)filter);
				case TestFilterType.Namespace:
					return new NamespaceFilter(((NamespaceTestFilter)filter).NamespaceName);
				case TestFilterType.Tests:
					return new TestFilter((TestsTestFilter)filter);
				case TestFilterType.Type:
					return new TypeFilter((TypeTestFilter)filter);
				case TestFilterType.Category:
					return new CategoryFilter((CategoryTestFilter)filter);
			}
			// The Empty filter passes every test, so an unrecognised filter type, combined by Pass
			// with the others, selects everything.
			return TestFilter.Empty;
		}

		private List<ITestFilter> WrapFilters(IEnumerable<DevExpress.CodeRush.Core.Testing.ITestFilter> filters)
		{
			List<ITestFilter> collection = new List<ITestFilter>();
			foreach (DevExpress.CodeRush.Core.Testing.ITestFilter filter in filters)
				collection.Add(WrapFilter(filter));
			return collection;
		}
		#endregion

		#region NUnitListener implementation
		public void TestFinished(ITestResult result)
		{
			if (_Listener == null)
				return;
			AssertResult assertResult = GetAssertResult(result.Message);

			// When the message parses as an assertion, its text moves into AssertResult and the
			// plain message is left empty so it is not shown twice.
			string message = assertResult != null ? string.Empty : result.Message;

			TestResult testResult = new TestResult(GetStatus(result), message);
			testResult.AssertResult = assertResult;
			testResult.SetStackTrace(result.StackTrace);
			testResult.Duration = result.Duration;

			TestExecuteFinished(result.Test, testResult);
		}

		public void TestStarted(ITest test) { }

		/// <summary>
		/// A test's console and error output, which NUnit hands to the listener while the test runs.
		/// </summary>
		public void TestOutput(TestOutput output)
		{
			if (_Listener == null || output == null || string.IsNullOrEmpty(output.Text))
				return;
			// Any stream other than Error goes to the console output.
			if (output.Stream == "Error")
				_Listener.ErrorOutput(output.Text);
			else
				_Listener.ConsoleOutput(output.Text);
		}
		#endregion

		#region ITestFilter Members

		/// <summary>
		/// Filters are OR-ed: a test runs if any one passes it, and with no filters none does.
		/// </summary>
		public bool Pass(ITest test)
		{
			foreach (ITestFilter filter in _Filters)
				if (filter.Pass(test))
					return true;
			return false;
		}

		/// <summary>
		/// An explicit test that is not a fixture runs only when every filter is a MethodFilter or
		/// TestFilter that explicitly matches it; otherwise it is reported to the host as Skipped
		/// with message "Explicit" and rejected. With no filters, or for tests that are not
		/// explicit, this returns true.
		/// </summary>
		public bool IsExplicitMatch(ITest test)
		{
			if (!(test is TestFixture) && test.RunState == RunState.Explicit)
			{
				bool isExplicit = false;
				foreach (ITestFilter filter in _Filters)
				{
					if (filter is MethodFilter && filter.IsExplicitMatch(test))
						continue;
					if (filter is TestFilter && filter.IsExplicitMatch(test))
						continue;

					isExplicit = true;
					break;
				}

				if (isExplicit)
				{
					this.TestExecuteFinished(test, new TestResult(TestStatus.Skipped, "Explicit"));
					return false;
				}
			}
			return true;
		}

		#endregion

		#region IXmlNodeBuilder Members

		public TNode ToXml(bool recursive)
		{
			return null;
		}

		public TNode AddToXml(TNode parentNode, bool recursive)
		{
			return parentNode;
		}
		#endregion
	}
}
