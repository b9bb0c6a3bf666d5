/*
 * Runs the NUnit tests in one assembly for a CodeRush test runner and reports collection, output
 * and results back to the runner's listener. Execute builds an NUnit suite from the assembly,
 * flattens its test cases into NativeTestMethod records and hands them to the listener before the
 * run starts. NUnitListener acts both as the NUnit event listener and as the run filter: it wraps
 * each requested filter in one of the IFilter classes here and passes a test when any wrapped
 * filter passes it. Each finished NUnit result is matched back to its collected record by full
 * name.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core.Testing;
using System.Collections;
using System.IO;
using NUnit.Core.Builders;
using DevExpress.CodeRush.Core;
using NUnit.Core;
using TestResult = DevExpress.CodeRush.Core.Testing.TestResult;

namespace CR_NUnitTesting {
    public class Executor : IUnitTestNativeExecutor {
        /// <summary>
        /// Yields only the string entries of the list and skips anything else; a null list yields
        /// nothing.
        /// </summary>
        IEnumerable<string> GetCategories(IList list) {
            if(list == null)
                yield break;
            foreach (object obj in list) {
                string text = obj as string;
                if(text != null)
                    yield return text;
            }
        }
        /// <summary>
        /// Recurses into suites with the suite as the new parent, so each leaf's parent is its
        /// nearest enclosing suite. Each leaf becomes one record whose NativeKey is the NUnit full
        /// name, the key that TestExecuteFinished and TestsFilter later match on.
        /// </summary>
        void CollectTests(ArrayList tests, List<NativeTestMethod> coll, ITest parent) {
            foreach (object obj in tests) {
                ITest test = obj as ITest;
                if(test == null)
                    continue;
                if(test.IsSuite) {
                    CollectTests(test.Tests, coll, test);
                    continue;
                }
                string name = test.Name;
                // A dotted name inside a fixture may carry an inherited base class prefix, e.g.
                // "BaseTests.Foo" in a fixture derived from BaseTests becomes "Foo".
                if(name.Contains(".") && parent is TestFixture) {
                    name = RemoveBaseClassFromTestName(((TestFixture)parent).FixtureType, name);
                }
                NativeTestMethod nativeTest = new NativeTestMethod(parent.FullName, name);
                nativeTest.NativeKey = test.FullName;
                // The test's own categories come first, then the parent's; duplicates are kept.
                List<string> categories = new List<string>();
                if(test.Categories != null && test.Categories.Count > 0)
                    categories.AddRange(GetCategories(test.Categories));
                if(parent.Categories != null && parent.Categories.Count > 0)
                    categories.AddRange(GetCategories(parent.Categories));
                // Categories stays unset when neither the test nor its parent has any.
                if(categories.Count > 0)
                    nativeTest.Categories = categories;
                nativeTest.Description = test.Description;
                // && binds tighter than ||, so this is the test's own flag or its direct parent's
                // flag.
                nativeTest.Explicit = test.IsExplicit || parent != null && parent.IsExplicit;
                coll.Add(nativeTest);
            }
        }
        /// <summary>
        /// Walks the base types from the nearest outward and strips only the first matching "Name."
        /// prefix; the fixture type's own name is never checked.
        /// </summary>
        string RemoveBaseClassFromTestName(Type fixtureType, string testName) {
            if(fixtureType == null || string.IsNullOrEmpty(testName))
                return testName;
            for(Type baseClass = fixtureType.BaseType; baseClass != null; baseClass = baseClass.BaseType) {
                if(testName.StartsWith(baseClass.Name + "."))
                    return testName.Substring(baseClass.Name.Length + 1);
            }
            return testName;
        }
        /// <summary>
        /// Steps run in a fixed order: notify collecting, build the suite, collect records, count,
        /// report the collection, redirect TestContext output, then run.
        /// </summary>
        public void Execute(ExecuteTestData data) {
            // Null data does nothing, and the current directory is left unchanged.
            if(data == null)
                return;
            string currentDir = Directory.GetCurrentDirectory();
            // Tests resolve relative paths against the assembly's folder. The previous directory
            // is set back however the run ends.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(data.AssemblyLocation));
            try {
            data.Listener.WriteCollectingTests();
            TestSuite suite = new TestAssemblyBuilder(data.AssemblyLocation, 0, true).Build();
            List<NativeTestMethod> collected = new List<NativeTestMethod>();
            CollectTests(suite.Tests, collected, suite);
            NUnitListener listener = new NUnitListener(data, collected);
            // The listener is the filter here and again in Run, so the filtered count comes from
            // the same Pass decisions the run uses.
            int count = suite.CountTestCases(listener);
            // Reports both the unfiltered total and the filtered count.
            data.Listener.WriteCollectingTestsFinished(suite.CountTestCases(), count);
            data.Listener.SetCollectedTests(collected, count, data.ProviderName, data.ProjectName);
            // Output writers are swapped for ones built on the listener before Run, so test output
            // written through TestContext reaches the runner.
            TestContext.Out = new EventListenerTextWriter(listener, TestOutputType.Out);
            TestContext.Error = new EventListenerTextWriter(listener, TestOutputType.Error);
            // The same object is passed as the event listener and as the filter.
            suite.Run(listener, listener);
            }
            finally {
                Directory.SetCurrentDirectory(currentDir);
            }
        }
    }
    /// <summary>
    /// Fallback for filter types WrapFilter doesn't recognise: passes every case and suite that
    /// isn't explicit.
    /// </summary>
    public class AssemblyFilter : IFilter {
        public bool Exclude {
            get { return false; }
        }
        #region IFilter Members
        public bool Pass(TestCase test) {
            return !test.IsExplicit;
        }
        public bool Pass(TestSuite suite) {
            return !suite.IsExplicit;
        }
        #endregion
    }
    /// <summary>
    /// Selects one test method by its full name.
    /// </summary>
    public class MethodFilter : IFilter {
        string _FullName;
        public MethodFilter(MethodTestFilter filter) {
            _FullName = filter.FullName;
        }
        public bool Exclude {
            get { return false; }
        }
        #region IFilter Members
        public bool Pass(TestCase test) {
            // Cases pass only on an exact full-name match.
            return test.FullName == _FullName;
        }
        /// <summary>
        /// Fixtures and namespace suites pass only when the target name starts with their name plus
        /// a dot. For target "A.B.C.Foo", "A.B" and "A.B.C" pass but "A.BX" fails. Any other suite
        /// passes so traversal can reach them.
        /// </summary>
        public bool Pass(TestSuite suite) {
            string suiteFullName = string.Empty;
            NUnitTestFixture fixture = suite as NUnitTestFixture;
            if(fixture == null) {
                NamespaceSuite namespaceSuite = suite as NamespaceSuite;
                if(namespaceSuite == null)
                    return true;
                else
                    suiteFullName = namespaceSuite.FullName;
            }
            else
                suiteFullName = fixture.FullName;
            return _FullName.StartsWith(suiteFullName + ".");
        }
        #endregion
    }
    /// <summary>
    /// Selects the test cases of one fixture type.
    /// </summary>
    public class TypeFilter : IFilter {
        TypeTestFilter _Filter;
        public TypeFilter(TypeTestFilter filter) {
            _Filter = filter;
        }
        public bool Exclude {
            get { return false; }
        }
        #region IFilter Members
        public bool Pass(TestCase test) {
            // Explicit cases never pass, even inside the chosen type.
            return !test.IsExplicit && test.Parent != null && test.Parent.FullName == _Filter.TypeName;
        }
        public bool Pass(TestSuite suite) {
            if(suite is NUnitTestFixture)
                return string.Compare(_Filter.TypeName, suite.FullName) == 0;
            NamespaceSuite namespaceSuite = suite as NamespaceSuite;
            if(namespaceSuite == null)
                return true;
            string suiteFullName = namespaceSuite.FullName;
            return _Filter.TypeName.StartsWith(suiteFullName + ".");
        }
        #endregion
    }
    /// <summary>
    /// Selects an explicit list of tests; _TestsCount is that list's size, taken once at
    /// construction.
    /// </summary>
    public class TestsFilter : IFilter {
        TestsTestFilter _Filter;
        int _TestsCount;
        public TestsFilter(TestsTestFilter filter) {
            _Filter = filter;
            _TestsCount = new List<NativeTestMethod>(_Filter.Tests).Count;
        }
        public bool Exclude {
            get { return false; }
        }
        #region IFilter Members
        public bool Pass(TestCase test) {
            // Explicit tests are dropped only when more than one test is selected, so a single
            // explicit test picked on its own may run.
            if(test.IsExplicit && _TestsCount > 1)
                return false;
            // A case matches a selected record either by NativeKey or by parent type full name
            // plus method name.
            foreach(NativeTestMethod testMethod in _Filter.Tests) {
                if(test.FullName == testMethod.NativeKey) {
                    return true;
                }
                if(test.Parent != null && test.Parent.FullName == testMethod.TypeFullName && test.Name == testMethod.Name) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The assembly suite always passes; any other suite passes when some selected test's key
        /// or type name starts with the suite's full name.
        /// </summary>
        public bool Pass(TestSuite suite) {
            if(suite is TestAssembly)
                return true;
            foreach(NativeTestMethod test in _Filter.Tests) {
                if(!string.IsNullOrEmpty(test.NativeKey)) {
                    // When a record has a NativeKey that doesn't match, the loop continues and
                    // that record's type name is not checked.
                    if(!test.NativeKey.StartsWith(suite.FullName))
                        continue;
                    return true;
                }
                if(!string.IsNullOrEmpty(test.TypeFullName) && test.TypeFullName.StartsWith(suite.FullName)) {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
    /// <summary>
    /// Selects tests whose fixture lies within a namespace.
    /// </summary>
    public class NamespaceFilter : IFilter {
        NamespaceTestFilter _Filter;
        public NamespaceFilter(NamespaceTestFilter filter) {
            _Filter = filter;
        }
        public bool Exclude {
            get { return false; }
        }
        #region IFilter Members
        public bool Pass(TestCase test) {
            bool parentAssigned = test.Parent != null;
            // The dot keeps a filter "A.B" from matching a parent in "A.BC".
            return !test.IsExplicit && parentAssigned && test.Parent.FullName.StartsWith(_Filter.NamespaceName + ".");
        }
        public bool Pass(TestSuite suite) {
            if(suite is TestAssembly)
                return true;
            // Suites that are neither namespace nor fixture pass; fixtures pass when not explicit
            // and their name starts with the namespace, with no dot check.
            if(!(suite is NamespaceSuite)) {
                if(!suite.IsFixture)
                    return true;
                return !suite.IsExplicit && suite.FullName.StartsWith(_Filter.NamespaceName);
            }
            // A shorter namespace suite passes when it is a prefix of the target so outer
            // namespaces get entered, e.g. for filter "A.B.C", suite "A.B" passes here and
            // "A.B.C.D" passes below.
            if(suite.FullName.Length < _Filter.NamespaceName.Length) {
                return _Filter.NamespaceName.StartsWith(suite.FullName);
            }
            return suite.FullName.StartsWith(_Filter.NamespaceName);
        }
        #endregion
    }
    /// <summary>
    /// Selects test cases by category, including categories inherited from enclosing fixtures;
    /// every suite passes.
    /// </summary>
    public class CategoryFilter : IFilter {
        CategoryTestFilter _Filter;
        public CategoryFilter(CategoryTestFilter filter) {
            _Filter = filter;
        }
        public bool Exclude {
            get { return false; }
        }
        /// <summary>
        /// Yields the test's own categories, then each enclosing parent's while the parent is a
        /// TestFixture, stopping at the first parent that isn't one.
        /// </summary>
        IEnumerable<string> GetCategories(TestCase test) {
            string text;
            if(test == null)
                yield break;
            if(test.Categories != null) {
                foreach(string category in test.Categories) {
                    text = category;
                    yield return text;
                }
            }
            TestFixture fixture = test.Parent as TestFixture;
            while(fixture != null) {
                if(fixture.Categories != null) {
                    foreach(string category in fixture.Categories) {
                        text = category;
                        yield return text;
                    }
                }
                fixture = fixture.Parent as TestFixture;
            }
        }
        /// <summary>
        /// Passes on the first category the filter contains. A test with no categories at all is
        /// checked against string.Empty instead.
        /// </summary>
        bool Contains(IEnumerable categories) {
            int count = 0;
            if(categories != null) {
                foreach(object category in categories) {
                    count++;
                    string text = category as string;
                    if(_Filter.Contains(text))
                        return true;
                }
            }
            if(categories == null || count == 0)
                return _Filter.Contains(string.Empty);
            return false;
        }
        #region IFilter Members
        public bool Pass(TestCase test) {
            return Contains(GetCategories(test));
        }
        public bool Pass(TestSuite suite) {
            return true;
        }
        #endregion
    }
    /// <summary>
    /// Bridges NUnit events to the runner's listener and combines the requested filters for the
    /// run.
    /// </summary>
    [Serializable]
    public class NUnitListener : MarshalByRefObject, EventListener, IFilter {
        IUnitTestExecuteListener _Listener;
        /// <summary>
        /// Built once from data.Filters in the constructor.
        /// </summary>
        List<IFilter> _Filters;
        /// <summary>
        /// The records produced by CollectTests, searched by NativeKey when results arrive.
        /// </summary>
        List<NativeTestMethod> _Collected;
        ExecuteTestData _Data;
        public NUnitListener(ExecuteTestData data, List<NativeTestMethod> collected) {
            _Listener = data.Listener;
            _Filters = WrapFilters(data.Filters);
            _Collected = collected;
            _Data = data;
        }
        /// <summary>
        /// Checks run in order: null gives Aborted, then failure, then a test that shouldn't run or
        /// a success that never executed gives Ignored, then Passed; anything else is Ignored.
        /// </summary>
        TestStatus GetStatus(TestCaseResult result) {
            if(result == null)
                return TestStatus.Aborted;
            if(result.IsFailure)
                return TestStatus.Failure;
            if(!result.Test.ShouldRun || !result.Executed && result.IsSuccess)
                return TestStatus.Ignored;
            if(result.IsSuccess)
                return TestStatus.Passed;
            else
                return TestStatus.Ignored;
        }
        List<IFilter> WrapFilters(IEnumerable<ITestFilter> filters) {
            List<IFilter> wrapped = new List<IFilter>();
            foreach(ITestFilter filter in filters) {
                wrapped.Add(WrapFilter(filter));
            }
            return wrapped;
        }
        /// <summary>
        /// Each case casts to the class matching FilterType; unrecognised types get an
        /// AssemblyFilter.
        /// </summary>
        IFilter WrapFilter(ITestFilter filter) {
            switch(filter.FilterType) {
                case TestFilterType.Namespace:
                    return new NamespaceFilter((NamespaceTestFilter)filter);
                case TestFilterType.Tests:
                    return new TestsFilter((TestsTestFilter)filter);
                case TestFilterType.Type:
                    return new TypeFilter((TypeTestFilter)filter);
                case TestFilterType.Member:
                    return new MethodFilter((MethodTestFilter)filter);
                case TestFilterType.Category:
                    return new CategoryFilter((CategoryTestFilter)filter);
                default:
                    return new AssemblyFilter();
            }
        }
        /// <summary>
        /// Reports an explicit test that Pass rejected as ignored with the message "Explicit", so
        /// the runner still sees a result.
        /// </summary>
        void IgnoreExplicitTest(TestCase test) {
            const string explicitMessage = "Explicit";
            TestExecuteFinished(test, new TestResult(TestStatus.Ignored, explicitMessage));
        }
        /// <summary>
        /// Linear search by full name; a result whose test was never collected is dropped.
        /// </summary>
        void TestExecuteFinished(ITest test, TestResult testResult) {
            foreach(NativeTestMethod method in _Collected) {
                if(method.NativeKey == test.FullName) {
                    _Listener.TestExecuteFinished(method, testResult, _Data.ProjectName);
                    return;
                }
            }
        }
        #region EventListener Members
        /// <summary>
        /// Returning null gives the remoting lease no expiry, so the listener lives as long as its
        /// application domain.
        /// </summary>
        public override object InitializeLifetimeService() {
            return null;
        }
        public void RunFinished(Exception exception) {
            if(_Listener != null)
                _Listener.LogException(exception);
        }
        public void RunFinished(NUnit.Core.TestResult[] results) { }
        public void RunStarted(Test[] tests) { }
        /// <summary>
        /// Only a failed fixture with a message is written out, followed by its stack trace.
        /// </summary>
        public void SuiteFinished(TestSuiteResult result) {
            if(result.Test.IsFixture && result.IsFailure && !string.IsNullOrEmpty(result.Message)) {
                _Listener.WriteLineToOutput("TestFixture failed: " + result.Message);
                _Listener.WriteLineToOutput(result.StackTrace);
            }
        }
        public void SuiteStarted(TestSuite suite) { }
        /// <summary>
        /// Builds the runner's result from the NUnit status, message, stack trace and time, then
        /// routes it to the matching record.
        /// </summary>
        public void TestFinished(TestCaseResult result) {
            if(_Listener == null)
                return;
            TestResult testResult = new TestResult(GetStatus(result), result.Message);
            testResult.SetStackTrace(result.StackTrace);
            testResult.Duration = result.Time;

            TestExecuteFinished(result.Test, testResult);
        }
        public void TestOutput(TestOutput testOutput) {
            if(_Listener == null)
                return;
            // Out goes to console output; every other output type goes to error output.
            if(testOutput.Type == TestOutputType.Out)
                _Listener.ConsoleOutput(testOutput.Text);
            else
                _Listener.ErrorOutput(testOutput.Text);
        }
        public void TestStarted(TestCase testCase) { }
        public void UnhandledException(Exception exception) {
            if(_Listener == null)
                return;
            _Listener.LogException(exception);
        }
        #endregion
        #region IFilter Members
        public bool Exclude {
            get { return false; }
        }
        /// <summary>
        /// With more than one filter, explicit tests are rejected and reported as ignored; with one
        /// filter, that filter decides. Otherwise a test passes if any filter passes it, so an
        /// empty filter list passes nothing.
        /// </summary>
        public bool Pass(TestCase test) {
            if(test.IsExplicit && _Filters.Count > 1) {
                IgnoreExplicitTest(test);
                return false;
            }
            foreach(IFilter filter in _Filters) {
                if(filter.Pass(test))
                    return true;
            }
            return false;
        }
        public bool Pass(TestSuite suite) {
            // Explicit suites are rejected under the same rule, but nothing is reported for them.
            if(suite.IsExplicit && _Filters.Count > 1)
                return false;
            foreach(IFilter filter in _Filters) {
                if(filter.Pass(suite))
                    return true;
            }
            return false;
        }
        #endregion
    }
}
