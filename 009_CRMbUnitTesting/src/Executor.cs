/*
 * Runs the MbUnit tests of one assembly for a CodeRush test runner and reports them back through a
 * listener. Execute stores the call's listener, data and loaded assembly in fields, then builds a
 * remote engine populated with an accept-all filter. It reports every discovered test together
 * with the count that the requested filters select, then swaps in those filters and runs the
 * pipes. Each finished pipe raises RunResult, whose handler turns the MbUnit report into a
 * TestResult for the listener. The filter classes translate each requested ITestFilter into an
 * IRunPipeFilter, and Filters requires all of them to accept a pipe.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.CodeRush.Core.Testing;

using MbUnit.Core;
using MbUnit.Core.Filters;
using MbUnit.Core.Remoting;
using MbUnit.Core.Reports.Serialization;

using QuickGraph.Concepts;
using QuickGraph.Algorithms;

using MRS = MbUnit.Core.Reports.Serialization;

namespace CR_MbUnitTesting {
    public class Executor : IUnitTestNativeExecutor, IUnitTreeNodeFactory {
        /// <summary>
        /// These three fields are set by Execute and cleared in its finally block; the RunResult
        /// handler reads them and does nothing once they are null.
        /// </summary>
        private IUnitTestExecuteListener _Listener;
        private Assembly _Assembly;
        private ExecuteTestData _Data;

        /// <summary>
        /// Forwards the captured standard output and then standard error of one run to the
        /// listener; both go through ConsoleOutput, and empty streams are skipped.
        /// </summary>
        private void OutToConsole(MRS.ReportRun report) {
            if (report == null)
                return;

            if (!String.IsNullOrEmpty(report.ConsoleOut))
                _Listener.ConsoleOutput(report.ConsoleOut);
            if (!String.IsNullOrEmpty(report.ConsoleError))
                _Listener.ConsoleOutput(report.ConsoleError);
        }

        /// <summary>
        /// A missing report becomes an Error result; otherwise the status comes from GetTestStatus,
        /// the duration is copied, and exception details are attached only for failures.
        /// </summary>
        private TestResult GetTestResult(MRS.ReportRun report) {
            if (report == null)
                return new TestResult(TestStatus.Error);

            TestStatus status = GetTestStatus(report.Result);
            TestResult result = new TestResult(status);
            result.Duration = report.Duration;
            if (status == TestStatus.Fail)
                SetExceptionFields(result, report.Exception);
            return result;
        }

        private void SetExceptionFields(TestResult testResult, MRS.ReportException exception) {
            if (testResult == null || exception == null)
                return;

            // Recurses down the nested Exception chain, so only the innermost exception fills the
            // result and outer ones are not reported.
            if (exception.Exception != null) {
                SetExceptionFields(testResult, exception.Exception);
                return;
            }
            string actualText = String.Empty;
            string expectedText = String.Empty;

            // The message starts with the exception type name, and the exception message is
            // appended on a new line unless it equals the result's existing Message; for example,
            // type "System.ArgumentException" with message "bad" gives
            // "System.ArgumentException\nbad".
            string sExceptionMessage = exception.Type;

            if (!String.IsNullOrEmpty(exception.Message) && exception.Message != testResult.Message)
                sExceptionMessage += "\n" + exception.Message;

            testResult.SetExceptionFields(sExceptionMessage, exception.StackTrace,
                exception.Source, actualText, expectedText);

            testResult.SetStackTrace(exception.StackTrace);
        }

        /// <summary>
        /// MbUnit's Error run result counts as a failure here; Ignore and any value not listed
        /// below become Skipped.
        /// </summary>
        private TestStatus GetTestStatus(MRS.ReportRunResult runResult) {
            switch (runResult) {
                case MRS.ReportRunResult.Error: return TestStatus.Fail;
                case MRS.ReportRunResult.Ignore: return TestStatus.Skipped;
                case MRS.ReportRunResult.Success: return TestStatus.Pass;
            }
            return TestStatus.Skipped;
        }

        /// <summary>
        /// Returns null for an empty path or on any load or populate error; the exception goes to
        /// the listener when one is set.
        /// </summary>
        private RemoteTestEngine GetTestEngine(string assemblyLocation) {
            if (String.IsNullOrEmpty(assemblyLocation))
                return null;

            try {
                Assembly executeAssembly = Assembly.LoadFrom(assemblyLocation);
                if (executeAssembly == null)
                    return null;

                RemoteTestEngine testEngine = new RemoteTestEngine();
                testEngine.SetTestAssembly(executeAssembly);
                // Adds the folders of the QuickGraph and MbUnit core assemblies referenced here as
                // extra places for the engine to look for dependencies.
                testEngine.AddHintDirectory(System.IO.Path.GetDirectoryName(typeof(IVertex).Assembly.Location));
                testEngine.AddHintDirectory(System.IO.Path.GetDirectoryName(typeof(AlgoUtility).Assembly.Location));
                testEngine.AddHintDirectory(System.IO.Path.GetDirectoryName(typeof(TestDomain).Assembly.Location));

                // Filters(null) wraps an empty list and so accepts every pipe, which makes
                // Populate explore the whole assembly; Execute replaces this filter before
                // running.
                testEngine.FixtureRunner.RunPipeFilter = new Filters(null);
                testEngine.Populate();
                return testEngine;
            }
            catch (Exception ex) {
                if (_Listener != null)
                    _Listener.LogException(ex);
                return null;
            }
        }

        private void CollectTests(RemoteTestEngine testEngine) {
            if (testEngine == null)
                return;

            // All explored tests are reported, but testCount counts only pipes accepted by the
            // requested filters. For example, 10 pipes with a namespace filter matching 3 report
            // 10 tests and a count of 3. A pipe for which no NativeTestMethod can be built is left
            // out of the list yet may still be counted.
            int testCount = 0;

            Filters runPipesFilter = new Filters(_Data.Filters);

            List<NativeTestMethod> allTestsList = new List<NativeTestMethod>();

            foreach (Fixture fixture in testEngine.Explorer.FixtureGraph.Fixtures)
                foreach (RunPipeStarter runPipeStarter in fixture.Starters) {
                    NativeTestMethod ntm = Helper.GetNativeTestMethod(_Assembly, runPipeStarter.Pipe);
                    if (ntm != null)
                        allTestsList.Add(ntm);

                    if (runPipesFilter.Filter(runPipeStarter.Pipe))
                        testCount++;
                }
            _Listener.SetCollectedTests(allTestsList, testCount, _Data.ProviderName, _Data.ProjectName);
        }

        public void Execute(ExecuteTestData data) {
            if (data == null || data.Listener == null || string.IsNullOrEmpty(data.AssemblyLocation))
                return;

            // The fields set here are shared with FixtureRunner_RunResult and must be in place
            // before RunPipes raises events.
            _Listener = data.Listener;
            _Data = data;
            _Assembly = UnitTestAssemblyResolver.Load(data.AssemblyLocation);
            if (_Assembly == null)
                return;

            RemoteTestEngine testEngine = GetTestEngine(data.AssemblyLocation);
            if (testEngine == null)
                return;

            try {
                CollectTests(testEngine);
                // The handler is attached only for the run, and the filter is swapped to the
                // requested one so that only selected pipes execute and report.
                testEngine.FixtureRunner.RunResult += new ReportRunEventHandler(FixtureRunner_RunResult);
                testEngine.FixtureRunner.RunPipeFilter = new Filters(data.Filters);
                testEngine.RunPipes();
                testEngine.FixtureRunner.RunResult -= new ReportRunEventHandler(FixtureRunner_RunResult);
            }
            finally {
                if (testEngine != null) {
                    testEngine.Clear();
                    testEngine.Dispose();
                    testEngine = null;
                }
                _Listener = null;
                _Assembly = null;
                _Data = null;
            }
        }

        public void AddChildUnitTreeNode(TreeNode node, TreeNode child) {
        }

        public UnitTreeNode CreateUnitTreeNode(string name, TestNodeType nodeType, Guid domainIdentifier, Guid testIdentifier) {
            return new UnitTreeNode(name, nodeType, domainIdentifier, testIdentifier);
        }

        /// <summary>
        /// The event arguments carry only the report, so the pipe being run is read through
        /// reflection from FixtureRunnerBase's non-public currentPipeStarter field; if that field
        /// or its value is absent, the result is dropped.
        /// </summary>
        private void FixtureRunner_RunResult(object sender, ReportRunEventArgs e) {
            if (_Listener == null || _Data == null)
                return;

            FixtureRunnerBase runner = sender as FixtureRunnerBase;
            if (runner == null)
                return;

            FieldInfo fieldInfo = typeof(FixtureRunnerBase).GetField("currentPipeStarter", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fieldInfo == null)
                return;

            RunPipeStarter runStarter = fieldInfo.GetValue(runner) as RunPipeStarter;
            if (runStarter == null)
                return;

            NativeTestMethod test = Helper.GetNativeTestMethod(_Assembly, runStarter.Pipe);
            // Console output is forwarded only when a test method could be built, but
            // TestExecuteFinished is called in either case, then with a null test.
            if (test != null)
                OutToConsole(e.Run);

            _Listener.TestExecuteFinished(test, GetTestResult(e.Run), _Data.ProjectName);
        }
    }

    /// <summary>
    /// Accepts every pipe; WrapFilter returns it for filter types it does not map.
    /// </summary>
    public class AssemblyFilter : IRunPipeFilter {
        public AssemblyFilter() { }

        public Boolean Filter(RunPipe pipe) {
            return true;
        }
    }

    public class NamespaceFilter : IRunPipeFilter {
        private NamespaceTestFilter _Filter;

        public NamespaceFilter(NamespaceTestFilter filter) {
            _Filter = filter;
        }

        /// <summary>
        /// Matches in either direction: a fixture in a parent namespace of the selected one also
        /// passes, e.g. selection "A.B.C" accepts fixtures in "A.B"; a fixture in "A.Bx" does not
        /// match "A.B".
        /// </summary>
        public Boolean Filter(RunPipe pipe) {
            if (_Filter == null || pipe == null)
                return true;

            string sPipeNamespace = Helper.GetNamespaceName(pipe);
            if (sPipeNamespace.Length < _Filter.NamespaceName.Length)
                return _Filter.NamespaceName.StartsWith(sPipeNamespace);

            return sPipeNamespace == _Filter.NamespaceName || sPipeNamespace.StartsWith(_Filter.NamespaceName + ".");
        }
    }

    public class TypeFilter : IRunPipeFilter {
        private TypeTestFilter _Filter;

        public TypeFilter(TypeTestFilter filter) {
            _Filter = filter;
        }

        public Boolean Filter(RunPipe pipe) {
            if (_Filter == null)
                return true;

            // Only an exact fixture type full name passes, so types in nested namespaces or
            // derived types do not.
            return _Filter.TypeName == Helper.GetFixtureName(pipe);
        }
    }

    public class TestsFilter : IRunPipeFilter {
        private TestsTestFilter _Filter;

        public TestsFilter(TestsTestFilter filter) {
            _Filter = filter;
        }

        /// <summary>
        /// A pipe passes when a selected test has the same fixture type full name and the same
        /// short name with parameters. When both the selected test and the pipe have native keys,
        /// the keys must also be equal, or the search moves on to the next test. If either key is
        /// missing, the name match is enough. An empty selection accepts no pipe.
        /// </summary>
        public Boolean Filter(RunPipe pipe) {
            string shortName, paramString;
            string name = Helper.GetShortNameWithParameters(pipe, out shortName, out paramString);
            string typeFullName = pipe.FixtureType.FullName;
            string nativeKey = Helper.GetNativeKey(pipe);
            bool hasNativeKey = !string.IsNullOrEmpty(nativeKey);

            foreach (NativeTestMethod ntm in _Filter.Tests) {
                if (string.Compare(ntm.TypeFullName, typeFullName) == 0 &&
                    string.Compare(ntm.Name, name) == 0) {
                    if (!string.IsNullOrEmpty(ntm.NativeKey) && hasNativeKey) {
                        if (string.Compare(ntm.NativeKey, nativeKey) == 0) {
                            return true;
                        } else {
                            continue;
                        }
                    } else {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public class MethodFilter : IRunPipeFilter {
        private MethodTestFilter _Filter;

        public MethodFilter(MethodTestFilter filter) {
            _Filter = filter;
        }

        public Boolean Filter(RunPipe pipe) {
            string sName = Helper.GetPipeFullName(pipe);
            Helper.GetNativeKey(pipe);
            // Compares the selection's full name with the fixture type name plus the short name
            // and parameters, such as "NS.Calc.Add(1, 2)".
            return string.Compare(_Filter.FullName, sName) == 0;
        }
    }

    public class CategoryFilter : IRunPipeFilter {
        private CategoryTestFilter _Filter;

        public CategoryFilter(CategoryTestFilter filter) {
            _Filter = filter;
        }

        public Boolean Filter(RunPipe pipe) {
            string sName = Helper.GetPipeFullName(pipe);
            Helper.GetNativeKey(pipe);
            // Passes when the filter's Contains accepts the pipe's full name, built as in
            // MethodFilter.
            return _Filter.Contains(sName);
        }
    }

    /// <summary>
    /// Combines the requested filters with AND: a pipe runs only if every wrapped filter accepts
    /// it, and an empty or null set accepts all.
    /// </summary>
    internal sealed class Filters : IRunPipeFilter {
        private IEnumerable<IRunPipeFilter> _Filters;

        public Filters(IEnumerable<ITestFilter> filters) {
            _Filters = WrapFilters(filters);
        }

        public Boolean Filter(RunPipe pipe) {
            if (_Filters == null)
                return true;

            foreach (IRunPipeFilter runPipeFilter in _Filters)
                if (!runPipeFilter.Filter(pipe))
                    return false;
            return true;
        }

        public static IEnumerable<IRunPipeFilter> WrapFilters(IEnumerable<ITestFilter> testFilters) {
            List<IRunPipeFilter> filters = new List<IRunPipeFilter>();
            // A null input yields an empty list, which Filter treats as accept-all.
            if (testFilters == null)
                return filters;
            foreach (ITestFilter testFilter in testFilters)
                filters.Add(WrapFilter(testFilter));
            return filters;
        }

        private static IRunPipeFilter WrapFilter(ITestFilter filter) {
            // Each filter is cast according to its FilterType, so it must be the matching concrete
            // class; any other FilterType becomes an AssemblyFilter that accepts everything.
            switch (filter.FilterType) {
                case TestFilterType.Namespace: return new NamespaceFilter((NamespaceTestFilter)filter);
                case TestFilterType.Tests: return new TestsFilter((TestsTestFilter)filter);
                case TestFilterType.Type: return new TypeFilter((TypeTestFilter)filter);
                case TestFilterType.Method: return new MethodFilter((MethodTestFilter)filter);
            }
            return new AssemblyFilter();
        }
    }
}
