/*
 * Runs the unit tests of one assembly through the test adapters and reports each result to the
 * listener in the supplied ExecuteTestData. Execute drives a fixed sequence: collect and filter
 * the tests, build a run configuration, wrap it in a run-context proxy, then build a test context
 * with deployment folders. Tests run on one shared adapter, or on their own thread with a fresh
 * adapter when a timeout applies. Results come back through the IResultSink methods, which flatten
 * aggregated results and forward each one to the listener. _Data is set once per Execute call and
 * every helper reads from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.VisualStudio.TestTools.Common;
using Microsoft.VisualStudio.TestTools.Execution;
using Microsoft.VisualStudio.TestTools.TestAdapter;
using DevExpress.CodeRush.Core.Testing;
using System.Windows.Forms;
using TestResult = Microsoft.VisualStudio.TestTools.Common.TestResult;

namespace CR_VSTesting
{
    /// <summary>
    /// Serves as both the native executor and the result sink that the run context passes results
    /// to.
    /// </summary>
    public class Executor : IUnitTestNativeExecutor, IResultSink
    {
        /// <summary>
        /// Holds the request for the current Execute call; helpers and the exception handlers read
        /// the listener, properties and assembly path from it.
        /// </summary>
        ExecuteTestData _Data;
        /// <summary>
        /// Created lazily by IsUnderDebugger on first use and reused on later checks.
        /// </summary>
        CorRuntimeHost _CorRuntimeHost;

        public void Execute(ExecuteTestData data)
        {
            if (data == null)
                return;

            // Set before the try block because the catch handler logs through _Data.Listener.
            _Data = data;
            try
            {
                var testElements = FindTestElements(data.AssemblyLocation);
                // If no test passes the filter, nothing is run and no adapter is created.
                if (testElements == null || testElements.Count == 0)
                    return;

                var configuration = GetTestRunConfiguration();
                var runContext = GetRunContext(this, configuration, testElements);
                var testContext = GetTestContext(configuration, runContext);
                var firstTest = testElements[0];
                // Adapter type comes from the first test only; every test without a timeout runs
                // on this one instance.
                var adapter = (ITestAdapter)Activator.CreateInstance(Type.GetType(firstTest.Adapter, true));
                adapter.Initialize(runContext);

                try
                {
                    foreach (var test in testElements)
                    {
                        var testTimeout = GetTestTimeout(test, configuration);
                        if (testTimeout > 0)
                            RunTestInExternalThread(test, runContext, testContext, testTimeout);
                        else
                            adapter.Run(test, testContext);
                    }
                }
                finally
                {
                    adapter.PreTestRunFinished(runContext);
                    adapter.Cleanup();
                }
            }
            catch (Exception e)
            {
                _Data.Listener.LogException(e);
            }
        }

        /// <summary>
        /// Returns 0 whenever a debugger is attached, so tests then run with no time limit on the
        /// shared adapter.
        /// </summary>
        int GetTestTimeout(TestElement element, TestRunConfiguration configuration)
        {
            var timeout = configuration.GetTestElementTimeout(element);
            if (timeout > 0 && !IsUnderDebugger)
                return timeout;
            return 0;
        }

        bool IsUnderDebugger
        {
            get
            {
                try
                {
                    // The CLSID is resolved only once; later reads reuse the cached instance.
                    if (_CorRuntimeHost == null)
                        _CorRuntimeHost = (CorRuntimeHost)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("CB2F6723-AB3A-11D2-9C40-00C04FA30A3E")));
                    int isAttached = 0;
                    ((IDebuggerInfo)(object)_CorRuntimeHost).IsDebuggerAttached(out isAttached);
                    // Any value other than 1 counts as not attached.
                    return isAttached == 1;
                }
                catch (Exception e)
                {
                    if (_Data != null && _Data.Listener != null)
                        _Data.Listener.LogException(e);
                    // A failed check is logged and treated as no debugger, which keeps timeouts
                    // active.
                    return false;
                }
            }
        }

        void RunTestInExternalThread(TestElement test, IRunContext runContext, ITestContext testContext, int testTimeout)
        {
            try
            {
                // Each timed test gets its own adapter instance, initialized with the shared run
                // context, so an abort cannot leave the shared adapter in a broken state.
                var adapter = (ITestAdapter)Activator.CreateInstance(Type.GetType(test.Adapter, true));
                adapter.Initialize(runContext);

                var t = new Thread(delegate()
                {
                    try
                    {
                        (adapter).Run(test, testContext);
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        _Data.Listener.LogException(ex);
                    }
                });
                // The worker copies the caller's apartment state, so tests that depend on STA or
                // MTA see the same model as an untimed run.
                t.SetApartmentState(Thread.CurrentThread.GetApartmentState());
                // Background, so a hung test thread cannot keep the process alive.
                t.IsBackground = true;
                t.Start();
                // Join(int) waits at most testTimeout milliseconds; if the test is still running
                // after that, it is treated as timed out.
                t.Join(testTimeout);
                if (t.IsAlive)
                {
                    var timeoutAdapter = adapter as ITimeoutTestAdapter;
                    if (timeoutAdapter != null)
                        timeoutAdapter.TestTimeout(test);
                    // On timeout the adapter is told about it if it supports that, then stopped
                    // and cleaned up before the thread is aborted.
                    adapter.StopTestRun();
                    adapter.Cleanup();
                    t.Abort();
                }
                else
                    adapter.Cleanup();
            }
            catch (Exception e)
            {
                _Data.Listener.LogException(e);
            }
        }

        TestContext GetTestContext(TestRunConfiguration configuration, IRunContext runContext)
        {
            var result = new TestContext(runContext);
            var testResultPath = _Data.GetProperty("TestResultPath");
            // Result root falls back to the folder of the config file when TestResultPath is unset
            // or does not exist.
            if (String.IsNullOrEmpty(testResultPath) || !Directory.Exists(testResultPath))
            {
                testResultPath = _Data.GetProperty("ConfigFileName");
                if (!String.IsNullOrEmpty(testResultPath))
                    testResultPath = Path.GetDirectoryName(testResultPath);
            }
            // Deployment is attempted only with a result root and a configuration that enables
            // deployment under the default root.
            if (!String.IsNullOrEmpty(testResultPath) && configuration.UseDefaultDeploymentRootDirectory && configuration.IsDeploymentEnabled)
            {
                bool useDefault, appendTimestamp;
                string baseName;
                GetNamingSchemeInfo(configuration, out appendTimestamp, out useDefault, out baseName);
                if (useDefault)
                {
                    // Invariant formatting keeps the folder name free of culture-specific
                    // separators; with base name "U_C" the result is "U_C <stamp>" or "U_C
                    // _<stamp>_".
                    var timestamp = System.DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss", DateTimeFormatInfo.InvariantInfo);
                    if (appendTimestamp)
                        baseName = String.Format("{0} {1}", baseName, timestamp);
                    else
                        baseName = String.Format("{0} _{1}_", baseName, timestamp);
                }
                // Run folder is <result root>\<DeploymentRootDirectory>\<baseName>; deployment and
                // log folders sit below it.
                var runDir = Path.Combine(Path.Combine(testResultPath, configuration.DeploymentRootDirectory), baseName);
                result.Properties["DeploymentDirectory"] = runDir;
                var testDeploymentDir = Path.Combine(runDir, configuration.RunDeploymentOutDirectory);
                result.Properties["TestDeploymentDir"] = testDeploymentDir;
                result.Properties["TestDir"] = runDir;
                result.Properties["TestLogsDir"] = Path.Combine(Path.Combine(runDir, configuration.RunDeploymentInDirectory), SystemInformation.ComputerName);
                result.RunContextVariables.AddStringValue("TestDeploymentDir", testDeploymentDir);
                // When copying fails, execution falls through and DeploymentDirectory and
                // TestDeploymentDir are overwritten with the assembly's own folder, while TestDir
                // and TestLogsDir keep the run-folder values.
                if (DeploySuccess(testDeploymentDir))
                    return result;
            }

            var testDir = Path.GetDirectoryName(_Data.AssemblyLocation);
            result.Properties["DeploymentDirectory"] = testDir;
            result.Properties["TestDeploymentDir"] = testDir;
            result.RunContextVariables.AddStringValue("TestDeploymentDir", testDir);

            return result;
        }

        /// <summary>
        /// Copies the test assembly, and its .pdb if one sits beside it, into the deployment
        /// folder, overwriting existing files; any exception yields false.
        /// </summary>
        bool DeploySuccess(string testDeploymentDir)
        {
            try
            {
                string filePath = Path.Combine(testDeploymentDir, Path.GetFileName(_Data.AssemblyLocation));
                if (!Directory.Exists(testDeploymentDir))
                    Directory.CreateDirectory(testDeploymentDir);
                File.Copy(_Data.AssemblyLocation, filePath, true);

                var pdb = Path.ChangeExtension(_Data.AssemblyLocation, ".pdb");
                if (File.Exists(pdb))
                {
                    filePath = Path.Combine(testDeploymentDir, Path.GetFileName(pdb));
                    File.Copy(pdb, filePath, true);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        static void GetNamingSchemeInfo(TestRunConfiguration configuration, out bool useDefault, out bool appendTimestamp, out string baseName)
        {
            // Defaults apply when the non-public TestRunNamingScheme property is missing or null:
            // user_computer as the base name.
            useDefault = true;
            appendTimestamp = true;
            baseName = String.Format("{0}_{1}", SystemInformation.UserName, SystemInformation.ComputerName);
            PropertyInfo info = typeof(TestRunConfiguration).GetProperty("TestRunNamingScheme", BindingFlags.NonPublic | BindingFlags.Instance);
            if (info != null)
            {
                object namingScheme = info.GetValue(configuration, null);
                if (namingScheme != null)
                {
                    var useDefaultValue = namingScheme.GetType().GetProperty("UseDefault").GetValue(namingScheme, null);
                    if (useDefaultValue != null)
                        useDefault = (bool)useDefaultValue;
                    // With the default scheme the user_computer base name is kept and
                    // AppendTimestamp is not read.
                    if (useDefault)
                        return;

                    var appendTimestampValue = namingScheme.GetType().GetProperty("AppendTimestamp").GetValue(namingScheme, null);
                    if (appendTimestampValue != null)
                        appendTimestamp = (bool)appendTimestampValue;

                    // A non-string BaseName value becomes null here.
                    baseName = namingScheme.GetType().GetProperty("BaseName").GetValue(namingScheme, null) as string;
                }
            }
        }

        TestRunConfiguration GetTestRunConfiguration()
        {
            var configFile = _Data.GetProperty("ConfigFileName");
            var configuration = LoadFromConfigFile(configFile);
            // Without a loadable config file, a default configuration is built with deployment off
            // and all timeouts zero, so every test runs on the shared adapter.
            if (configuration == null)
            {
                configuration = new TestRunConfiguration("CodeRush Test Run Configuration", "CodeRush.testrunconfig");
                typeof(TestRunConfiguration).GetProperty("IsDeploymentEnabled").SetValue(configuration, false, null);
                configuration.TestTimeout = 0;
                configuration.RunTimeout = 0;
                configuration.DeploymentTimeout = 0;
                configuration.AgentNotRespondingTimeout = 0;
            }
            // Both switches are forced off for every configuration, loaded or default; they are
            // set through reflection rather than through a direct assignment.
            typeof(TestRunConfiguration).GetProperty("IsExecutedOutOfProc").SetValue(configuration, false, null);
            typeof(TestRunConfiguration).GetProperty("IsCodeCoverageEnabled").SetValue(configuration, false, null);
            return configuration;
        }

        TestRunConfiguration LoadFromConfigFile(string configFileName)
        {
            if (String.IsNullOrEmpty(configFileName))
                return null;
            // Resolving with throwOnError true means a missing assembly raises an exception, which
            // Execute logs.
            var type = Type.GetType("Microsoft.VisualStudio.TestTools.Common.Xml.XmlFilePersistence, Microsoft.VisualStudio.QualityTools.Common, Version=9.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", true);
            if (type == null)
                return null;
            var mi = type.GetMethod("LoadTestRunConfiguration", BindingFlags.Static | BindingFlags.Public);
            if (mi == null)
                return null;
            // Returns null if the loaded object is not a TestRunConfiguration, which sends the
            // caller to the default configuration.
            return mi.Invoke(null, new object[] { configFileName }) as TestRunConfiguration;
        }

        IRunContext GetRunContext(IResultSink resultSink, TestRunConfiguration runConfiguration, List<TestElement> testElements)
        {
            var runContextType = Type.GetType("Microsoft.VisualStudio.TestTools.Agent.RunContext, Microsoft.VisualStudio.QualityTools.AgentObject, Version=9.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", true);
            // The real RunContext type is wrapped in RunContextProxy together with this executor
            // as the sink, and callers receive its transparent proxy.
            var runContext = new RunContextProxy(resultSink, runConfiguration, testElements, runContextType);
            return (IRunContext)runContext.GetTransparentProxy();
        }

        List<TestElement> FindTestElements(string assemblyPath)
        {
            var msTests = EnumerateTests(assemblyPath);
            var allTests = new List<NativeTestMethod>();
            var testsToRun = new List<TestElement>();
            var filters = new Filters(_Data.Filters);
            // Elements with no native test method are dropped from both lists; the others always
            // count as collected and run only if the filter accepts them.
            foreach (TestElement msTest in msTests)
            {
                var csTest = Helper.GetNativeTestMethod(msTest);
                if (csTest == null)
                    continue;
                allTests.Add(csTest);
                if (!filters.Filter(msTest))
                    continue;
                testsToRun.Add(msTest);
            }
            // Example: 10 enumerated, 8 mapped to native methods, 3 accepted by the filter, so the
            // listener gets 8 collected and 3 to run.
            _Data.Listener.WriteCollectingTestsFinished(allTests.Count, testsToRun.Count);
            _Data.Listener.SetCollectedTests(allTests, testsToRun.Count, _Data.ProviderName, _Data.ProjectName);
            return testsToRun;
        }

        ICollection EnumerateTests(string assemblyFile)
        {
            var assembly = Assembly.Load("Microsoft.VisualStudio.QualityTools.Tips.UnitTest.Tip, Version=9.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
            var tipType = assembly.GetType("Microsoft.VisualStudio.TestTools.TestTypes.Unit.UnitTestTip");
            // The unit-test tip is constructed through reflection with a null ITmi argument.
            var tip = (ITip)tipType.GetConstructor(new Type[] { typeof(ITmi) }).Invoke(new object[] { null });
            // Load warnings are passed to the listener through WarningHandler.
            return tip.Load(assemblyFile, null, new WarningHandler(_Data.Listener));
        }

        void TestFinished(TestResult result)
        {
            if (result == null)
                return;

            var nativeTestMethod = Helper.GetNativeTestMethod(result.Test as TestElement);
            var testResult = Helper.GetTestResult(result);
            // If no listener result can be built, the test's stdout and stderr are not forwarded
            // either.
            if (testResult == null)
                return;

            // Error output goes out first, then console output, then the finished notice.
            _Data.Listener.ErrorOutput(result.StdErr);
            _Data.Listener.ConsoleOutput(result.StdOut);
            _Data.Listener.TestExecuteFinished(nativeTestMethod, testResult, _Data.ProjectName);
        }

        #region IResultSink Members

        public void AddResults(TestResult[] innerResults)
        {
            foreach (var result in innerResults)
                AddResult(result);
        }

        public void AddResult(TestMessage testMessage)
        {
            // An aggregation with inner results is flattened recursively and is not itself
            // reported; one with no inner results falls through to the TestResult cast.
            var resultAggregation = testMessage as TestResultAggregation;
            if (resultAggregation != null && resultAggregation.InnerResults != null && resultAggregation.InnerResults.Length > 0)
            {
                foreach (var innerResult in resultAggregation.InnerResults)
                    AddResult(innerResult);
                return;
            }

            var testResult = (testMessage as TestResult);
            // Messages that are not test results are ignored.
            if (testResult != null)
                TestFinished(testResult);
        }

        #endregion
    }
}
