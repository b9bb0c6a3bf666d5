/*
 * Runs the selected xUnit tests of one assembly and reports per-method results to the CodeRush
 * listener. The public Execute stores the request in Data, gets the filtered cases from Discoverer
 * and hands them to an xUnit assembly runner, which reports back through OnMessage. OnMessage
 * keeps the current method and its list of case results as shared state. A method start opens
 * them, each pass, fail or skip appends a TestResult, and the method finish combines the results,
 * reports them and clears both. Exceptions from discovery or running go to the listener's
 * LogException.
 */
using DevExpress.CodeRush.Core.Testing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace CR_xUnitTesting
{
    public class Executor : IUnitTestNativeExecutor, IMessageSink
    {
        /// <summary>
        /// Set by the public Execute and read by OnMessage for the listener and the project name.
        /// </summary>
        ExecuteTestData Data;
        /// <summary>
        /// The method whose start was seen last; null between methods or when that start had no
        /// reflection-backed method.
        /// </summary>
        NativeTestMethod CurrentTestMethod { get; set; }
        /// <summary>
        /// Results for the current method's cases, reset on each method start and each method
        /// finish.
        /// </summary>
        List<TestResult> CurrentTestCaseResults { get; set; }

        public void Execute(ExecuteTestData data)
        {
            try
            {
                // Missing data, a missing listener or an empty assembly path ends the run
                // silently, with nothing reported.
                if (data == null || data.Listener == null || string.IsNullOrEmpty(data.AssemblyLocation))
                    return;


                Data = data;

                var assemblyInfo = new ReflectionAssemblyInfo(Data.AssemblyLocation);

                var discoverer = new Discoverer(assemblyInfo, Data.Listener, Data.Filters, Data.ProviderName, Data.ProjectName);
                var testcases = discoverer.CollectTestCases();
                Execute(testcases, assemblyInfo);
            }
            catch (Exception ex)
            {
                // Reached only after the guard passed, so data and its Listener are non-null here.
                data.Listener.LogException(ex);
            }
        }

        /// <summary>
        /// Creates the list lazily, so results arriving without an opened method are still held;
        /// the method finish drops them unless a current method is set.
        /// </summary>
        void AddTestResult(TestResult result)
        {
            if (CurrentTestCaseResults == null)
                CurrentTestCaseResults = new List<TestResult>();
            CurrentTestCaseResults.Add(result);
        }

        /// <summary>
        /// Labels the arguments with parameter names when the counts match: parameters (a, b) with
        /// arguments 1 and 2 give "a: 1" and "b: 2". Returns null for a missing case, missing
        /// arguments or a parameterless method.
        /// </summary>
        string[] RetrieveParameters(ITestCase testCase)
        {
            if (testCase == null || testCase.TestMethodArguments == null || testCase.TestMethod == null)
                return default;

            if (testCase.TestMethod.Method is IReflectionMethodInfo sourceInformation)
            {
                var parameters = sourceInformation.GetParameters();
                if (!parameters.Any())
                    return default;

                var parameterList = parameters.ToList();
                if (parameterList.Count == testCase.TestMethodArguments.Length)
                {
                    List<string> parameterInfoList = new List<string>();
                    var count = parameterList.Count;
                    for (int i = 0; i < count; i++)
                    {
                        var parameterInfo = parameterList[i];
                        var argument = testCase.TestMethodArguments[i];
                        parameterInfoList.Add($"{parameterInfo.Name}: {argument}");
                    }

                    return parameterInfoList.ToArray();
                }
            }

            // Used when the method isn't reflection-backed or the parameter and argument counts
            // differ: each argument's plain ToString text.
            return testCase.TestMethodArguments.Select(x => x.ToString()).ToArray();
        }

        public bool OnMessage(IMessageSinkMessage message)
        {
            if (message is ITestMethodStarting testMethodStarting)
            {
                CurrentTestMethod = Helper.GetNativeTestMethod(testMethodStarting.TestMethod);

                if (CurrentTestMethod != null)
                {
                    CurrentTestCaseResults = new List<TestResult>();
                    Data.Listener.TestExecuteStarted(CurrentTestMethod, Data.ProjectName);
                }
            }
            else if (message is ITestMethodFinished)
            {
                if (CurrentTestMethod != null && CurrentTestCaseResults != null)
                {
                    TestResult result;
                    // Several cases, such as theory rows, become children of one parent. The
                    // parent is Failed if any child failed and Passed otherwise, so all-skipped
                    // children still give Passed. A single result is reported as is, and no result
                    // reports nothing.
                    if (CurrentTestCaseResults.Count > 1)
                    {
                        if (CurrentTestCaseResults.Any(x => x.Status == TestStatus.Failed))
                            result = new TestResult(TestStatus.Failed);
                        else
                            result = new TestResult(TestStatus.Passed);
                        result.AddChildren(CurrentTestCaseResults);
                    }
                    else
                        result = CurrentTestCaseResults.FirstOrDefault();

                    if (result != null)
                        Data.Listener.TestExecuteFinished(CurrentTestMethod, result, Data.ProjectName);
                }

                // Cleared even when nothing was reported, so a later method's results never mix
                // with this one.
                CurrentTestMethod = null;
                CurrentTestCaseResults = null;
            }
            else if (message is ITestResultMessage testResultMessage)
            {
                string output = testResultMessage.Output;
                if (!string.IsNullOrEmpty(output))
                    Data.Listener.ConsoleOutput(output);
            }

            // This is a separate chain rather than else-if because pass, fail and skip messages
            // are also ITestResultMessage. Their output is forwarded above and their result is
            // recorded here.
            if (message is ITestFailed testFailed)
            {
                var resultMessage = FormResultMessage(testFailed.ExceptionTypes, testFailed.Messages, testFailed.StackTraces);
                var result = new TestResult(TestStatus.Failed, resultMessage);
                // ExecutionTime is xUnit's decimal seconds, converted to double.
                result.Duration = Convert.ToDouble(testFailed.ExecutionTime);

                string[] parameters = RetrieveParameters(testFailed.TestCase);
                if (parameters != null && parameters.Length > 0)
                    result.SetParameters(parameters.ToArray());

                AddTestResult(result);
            }
            else if (message is ITestPassed testPassed)
            {
                var result = new TestResult(TestStatus.Passed);
                result.Duration = Convert.ToDouble(testPassed.ExecutionTime);

                string[] parameters = RetrieveParameters(testPassed.TestCase);
                if (parameters != null && parameters.Length > 0)
                    result.SetParameters(parameters.ToArray());

                AddTestResult(result);
            }
            else if (message is ITestSkipped testSkipped)
            {
                var result = new TestResult(TestStatus.Skipped);
                result.Duration = Convert.ToDouble(testSkipped.ExecutionTime);

                string[] parameters = RetrieveParameters(testSkipped.TestCase);
                if (parameters != null && parameters.Length > 0)
                    result.SetParameters(parameters.ToArray());

                AddTestResult(result);
            }

            return true;
        }

        /// <summary>
        /// With three arrays of equal length, each exception gives a "Type: message" line followed
        /// by its stack trace; two exceptions give four entries. Otherwise each array that is
        /// present is written as its own block, one entry per line.
        /// </summary>
        private string FormResultMessage(string[] exceptionTypes, string[] messages, string[] stackTraces)
        {
            if (exceptionTypes != null && messages != null && stackTraces != null && exceptionTypes.Length == messages.Length && stackTraces.Length == messages.Length)
            {
                var builder = new StringBuilder();
                var count = messages.Length;
                for (int i = 0; i < count; i++)
                {
                    builder.AppendLine(string.Format("{0}: {1}", exceptionTypes[i], messages[i]));
                    builder.AppendLine(stackTraces[i]);
                }
                return builder.ToString();
            }

            var sb = new StringBuilder();
            if (exceptionTypes != null && exceptionTypes.Length > 0)
                sb.AppendLine(string.Join(Environment.NewLine, exceptionTypes));

            if (messages != null && messages.Length > 0)
                sb.AppendLine(string.Join(Environment.NewLine, messages));

            if (stackTraces != null && stackTraces.Length > 0)
                sb.AppendLine(string.Join(Environment.NewLine, stackTraces));

            return sb.ToString();
        }

        private void Execute(IEnumerable<ITestCase> testCases, IAssemblyInfo assemblyInfo)
        {
            try
            {
                var configFileName = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                var testAssembly = new TestAssembly(assemblyInfo, configFileName);
                // One thread with no assembly parallelism keeps OnMessage's single current-method
                // state from being interleaved by concurrent methods.
                var options = TestFrameworkOptions.ForExecution(new TestAssemblyConfiguration { MaxParallelThreads = 1, ParallelizeAssembly = false });

                // The executor is both the diagnostic and the execution sink, so every run message
                // reaches OnMessage; Wait blocks until the whole assembly has finished.
                using (var executor = new XunitTestAssemblyRunner(testAssembly, testCases.Cast<IXunitTestCase>(), this, this, options))
                    executor.RunAsync().Wait();
            }
            catch (Exception ex)
            {
                if (Data.Listener != null)
                    Data.Listener.LogException(ex);
            }
        }

    }
}
