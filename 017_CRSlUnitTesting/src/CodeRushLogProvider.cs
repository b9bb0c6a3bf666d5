/*
 * Log provider that turns framework log messages into calls on the host page's window.external
 * object: one TestFinished call with a serialized SLTestResult per finished test method, and one
 * Complete call when a test group reaches its finishing stage. Process filters messages by
 * granularity, type and decorators, GetTestStatus maps the outcome to a status word, and
 * TestFinished builds and sends the result. Messages without a granularity decorator are ignored.
 */
using System;
using System.Windows;
using Microsoft.Silverlight.Testing.Harness;
using Microsoft.Silverlight.Testing.UnitTesting.Metadata;
using Microsoft.Silverlight.Testing.UnitTesting;
using Microsoft.Silverlight.Testing;
using System.Windows.Browser;
using System.Text.RegularExpressions;

namespace CR_SlUnitTesting
{
	public class CodeRushLogProvider : LogProvider
	{
		/// <summary>
		/// Splits an assertion message whose angle brackets appear HTML-escaped; e.g. "Values
		/// differ. Expected:&amp;lt;1&amp;gt;. Actual:&amp;lt;2&amp;gt;." yields message "Values
		/// differ. ", expected "1" and actual "2".
		/// </summary>
		static Regex _ExceptionRegex = new Regex(@"(?<message>[\s\S]*)Expected:&lt;(?<expected>[\s\S]*)&gt;. Actual:&lt;(?<actual>[\s\S]*)&gt;.");

		void TestFinished(ITestClass testClass, ITestMethod testMethod, string testStatus, Exception exeption, double duration)
		{
			SLTestResult result = new SLTestResult();
			result.Type = testClass.Type.FullName;
			result.Name = testMethod.Name;
			result.TestResult = testStatus;
			result.NativeKey = testMethod.Name;
			result.Description = testMethod.Description;
			result.Category = testMethod.Category;
			result.Duration = duration;

			if (exeption != null)
			{
				result.ExceptionType = exeption.GetType().FullName;
				result.Message = exeption.Message;
				result.ExceptionStack = exeption.StackTrace;
				Match match = _ExceptionRegex.Match(result.Message);
				if (match != null && match.Success)
				{
					// Message keeps only the expected/actual part with real angle brackets, and
					// the leading text moves to ExceptionMessage; a message that does not match
					// keeps its full text and leaves ExceptionMessage unset.
					result.Message = string.Format("Expected:<{0}>. Actual:<{1}>.", match.Result("${expected}"), match.Result("${actual}"));
					result.ExceptionMessage = match.Result("${message}");
				}
			}

			string sr = result.Serialize();
			((ScriptObject)((ScriptObject)HtmlPage.Window).GetProperty("external")).Invoke("TestFinished", sr);
		}

		void Complete()
		{
			((ScriptObject)((ScriptObject)HtmlPage.Window).GetProperty("external")).Invoke("Complete");
		}

		/// <summary>
		/// Failed maps to "Failure", and any outcome other than Pending, Passed or Failed maps to
		/// "Ignored".
		/// </summary>
		static string GetTestStatus(TestOutcome outcome)
		{
			string result = "Ignored";

			if (outcome == TestOutcome.Pending)
			{
				result = "Pending";
			}

			if (outcome == TestOutcome.Passed)
			{
				result = "Passed";
			}

			if (outcome == TestOutcome.Failed)
			{
				result = "Failure";
			}

			return result;
		}

		public override void Process(LogMessage logMessage)
		{
			if (!logMessage.HasDecorator(LogDecorator.TestGranularity))
			{
				return;
			}

			TestGranularity ganularity = (TestGranularity)logMessage.Decorators[LogDecorator.TestGranularity];
			if (ganularity == TestGranularity.TestGroup)
			{
				if (logMessage.MessageType != LogMessageType.TestExecution)
				{
					return;
				}

				if (!logMessage.HasDecorator(LogDecorator.TestStage))
				{
					return;
				}

				if ((TestStage)logMessage.Decorators[LogDecorator.TestStage] == TestStage.Finishing)
				{
					Complete();
				}
			}

			// Group messages fall through to here and stop; only scenario-level test result
			// messages carrying a ScenarioResult go on to be reported.
			if (ganularity != TestGranularity.TestScenario)
			{
				return;
			}

			if (logMessage.MessageType != LogMessageType.TestResult)
			{
				return;
			}

			if (!logMessage.HasDecorator(UnitTestLogDecorator.ScenarioResult))
			{
				return;
			}

			// get the results for this test method
			ScenarioResult sOut = logMessage.Decorators[UnitTestLogDecorator.ScenarioResult] as ScenarioResult;
			string testStatus = GetTestStatus(sOut.Result);
			// Elapsed time in seconds, e.g. a test started at 10.00 s and finished at 11.25 s
			// reports 1.25.
			double duration = (sOut.Finished - sOut.Started).TotalSeconds;
			TestFinished(sOut.TestClass, sOut.TestMethod, testStatus, sOut.Exception, duration);
		}
	}
}
