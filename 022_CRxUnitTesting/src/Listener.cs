/*
 * Receives xUnit runner callbacks and turns each test method's run results into CodeRush test
 * results that go to the execute listener. Reporting is deferred: TestFinished only holds the
 * current method and reports the held one when a different method arrives. AssemblyFinished then
 * reports the last held method. FinishTest builds each result through FormTestResult, which
 * converts every xUnit run with ProcessTestResult, ConvertTestResult and RetrieveParameters.
 * ClassFailed bypasses this path and reports the requested methods of a failed class directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using Xunit;
using TestResult = DevExpress.CodeRush.Core.Testing.TestResult;

namespace CR_xUnitTesting
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets a runner in another AppDomain call back into this same
    /// instance through a proxy.
    /// </summary>
    [Serializable]
	public class Listener : MarshalByRefObject, ITestMethodRunnerCallback
	{
		IUnitTestExecuteListener _Listener;
		Assembly _Assembly;
		/// <summary>
		/// Methods requested for this run; ClassFailed reports only these.
		/// </summary>
		List<TestMethod> _RunningTests;
		/// <summary>
		/// Method whose results are held until a different method arrives or the assembly finishes.
		/// </summary>
		TestMethod _CurrentTest;
		ExecuteTestData _Data;
		
		public Listener(ExecuteTestData data, Assembly assembly, List<TestMethod> runningTests)
		{
			// With null data or assembly every field stays null, and TestFinished and
			// ExceptionThrown then return without reporting.
			if(data == null || assembly == null)
				return;
			_Listener = data.Listener;
			_Assembly = assembly;
			_Data = data;
			_RunningTests = runningTests;
		}

		TestResult ProcessTestResult(TestMethod method, int resultIndex, bool compound) 
		{
			var results = method.RunResults;
			// An out-of-range index gives null, which FormTestResult skips.
			if (results.Count == 0 || results.Count <= resultIndex || resultIndex < 0) 
				return null;
			
			var xresult = results[resultIndex];
			string[] parameters = RetrieveParameters(method, xresult);

			TestResult result = ConvertTestResult(xresult, parameters);
			if (parameters != null && parameters.Length > 0) 
				result.SetParameters(parameters);
			result.Duration = xresult.Duration;
			return result;
		}

		string[] RetrieveParameters(TestMethod method, Xunit.TestResult result) 
		{
			if (method == null || result == null)
				return null;
			string testRunName = result.DisplayName;
			string testName = Helper.GetTestFullName(method);
			// Parameters exist only when the run's display name extends the full test name; the
			// suffix left after Remove is what Helper.SeparateParams parses.
			if (string.IsNullOrEmpty(testRunName) || string.IsNullOrEmpty(testName) || !testRunName.StartsWith(testName))
				return null;
			string paramString = testRunName.Remove(0, testName.Length);
			string[] pars;

			if (Helper.SeparateParams(ref paramString, out pars)) return pars;
			return null;
		}
		
		TestResult ConvertTestResult(Xunit.TestResult xunitResult, string[] parameters) 
		{
			// Failures forward captured output and carry the message and stack trace, passes
			// forward output only, skips carry the reason, and any other result type becomes
			// Unknown.
			var failed = xunitResult as TestFailedResult;
			if (failed != null) 
			{
				if (!string.IsNullOrEmpty(failed.Output))
					_Listener.ConsoleOutput(failed.Output);
				var exceptionMessage = failed.ExceptionMessage;
				var result = new TestResult(TestStatus.Fail, exceptionMessage);
				if (parameters != null) result.SetParameters(parameters);
				result.SetStackTrace(failed.ExceptionStackTrace);
				return result;
			}
			if (xunitResult is TestPassedResult) 
			{
				TestPassedResult _result = xunitResult as TestPassedResult;
				if (!string.IsNullOrEmpty(_result.Output)) 
					_Listener.ConsoleOutput(_result.Output);
				return new TestResult(TestStatus.Pass);
			}
			if (xunitResult is TestSkippedResult) 
				return new TestResult(TestStatus.Skipped, (xunitResult as TestSkippedResult).Reason);
			return new TestResult(TestStatus.Unknown);
		}

		void FinishTest(TestMethod xunitTest) 
		{
			TestResult result = FormTestResult(xunitTest);

			NativeTestMethod codeRushTest = null;
			codeRushTest = Helper.GetNativeTestMethod(_Assembly, xunitTest);
			// A method with no matching CodeRush test is dropped without a report.
			if(codeRushTest != null)
				_Listener.TestExecuteFinished(codeRushTest, result, _Data.ProjectName);			
		}
		
		TestResult FormTestResult(TestMethod xunitTest)
		{
			if (xunitTest == null) return null;
			if(xunitTest.RunResults == null || xunitTest.RunResults.Count == 0) return null;
			
			List<TestResult> individualTestResults = new List<TestResult>();
			bool compoundTest = xunitTest.RunResults.Count > 1;
			var duration = 0.0;
			for (int i = 0; i < xunitTest.RunResults.Count; i++ ) 
			{
				var result = ProcessTestResult(xunitTest, i, compoundTest);
				if (result == null) continue;
				duration += result.Duration;
				individualTestResults.Add(result);
			}

			if (individualTestResults.Count == 1) return individualTestResults[0]; //if the test is not compound test method, it is one record in the Runs node that represents the test that xUnit ran for our method

			// Several runs give a parent result that is Fail if any run failed and otherwise Pass,
			// even when runs were skipped. Its duration is the children's sum, so runs of 0.1 and
			// 0.2 give 0.3.
			TestResult testResult = new TestResult(xunitTest.RunResults.Any(r => r is TestFailedResult) ? TestStatus.Fail : TestStatus.Pass);
			testResult.AddChildren(individualTestResults);
			testResult.Duration = duration;
			return testResult;
		}
		
        #region ITestMethodRunnerCallback Members

        public void AssemblyFinished(TestAssembly testAssembly, int total, int failed, int skipped, double time)
        {
			// Reports the one method TestFinished still holds, since no later method will trigger
			// it.
			if(_CurrentTest != null)
				FinishTest(_CurrentTest);
			
			_CurrentTest = null;
        }

        public void AssemblyStart(TestAssembly testAssembly)
        {           
        }

        public bool ClassFailed(TestClass testClass, String exceptionType, String message, String stackTrace)
        {
			// Each requested method of the class is reported failed with the class-level message
			// and stack trace.
			foreach(TestMethod xunitTest in testClass.EnumerateTestMethods())
			{
				if(_RunningTests.Contains(xunitTest)) 
				{
					NativeTestMethod codeRushTest = Helper.GetNativeTestMethod(_Assembly, xunitTest);
					var result = new TestResult(TestStatus.Fail, message);
                	result.SetStackTrace(stackTrace);
					if (codeRushTest != null)
						_Listener.TestExecuteFinished(codeRushTest, result, _Data.ProjectName);
				}
			}
            return true;
        }

        public void ExceptionThrown(TestAssembly testAssembly, Exception exception)
        {
			if(_Listener == null)
				return;
			_Listener.LogException(exception);
        }

        public bool TestFinished(TestMethod xunitTest)
        {
			if(_Listener == null)
				return true;
			if(xunitTest == null || xunitTest.RunResults == null)
				return true;
			// Repeated calls for the held method change nothing; a different method causes the
			// held one to be reported before it takes its place.
			if (_CurrentTest == null) {
				_CurrentTest = xunitTest;
				return true;
			}
			if (_CurrentTest == xunitTest) return true;
			FinishTest(_CurrentTest);
			_CurrentTest = xunitTest;
			
			return true;
        }

        public bool TestStart(TestMethod xunitTest)
        {
            return true;
        }
        #endregion
	}
}
