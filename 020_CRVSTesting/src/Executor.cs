/*
 * Runs the tests of one assembly through the Visual Studio unit test adapter and reports every
 * result to the listener carried by the request. Execute loads the assembly, builds a run
 * configuration, enumerates test elements through a unit test tip created by reflection, filters
 * them, optionally deploys them, then builds a run context and a test context and hands each
 * element to an adapter. Adapters report back through the IResultSink methods at the end, which
 * unwrap aggregated results and forward each one with its output to the listener. _Data, _Assembly
 * and _Filters are set at the start of Execute and read by every later step, including the result
 * callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Linq;
using System.IO;

using DevExpress.CodeRush.Core.Testing;
using Microsoft.VisualStudio.TestTools.Common;
using Microsoft.VisualStudio.TestTools.Execution;
using Microsoft.VisualStudio.TestTools.TestAdapter;

namespace CR_VSTesting
{
    /// <summary>
    /// Acts both as the executor and as the result sink: Execute passes this instance into the run
    /// context, so results from the adapter come back to AddResult on the same object.
    /// </summary>
    public class Executor : IUnitTestNativeExecutor, IResultSink
    {
        private const string STR_QualityToolsTMIVersion = "Microsoft.VisualStudio.QualityTools.TMI, Version={0}.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
        private const string STR_QualityToolsAgentObject = "Microsoft.VisualStudio.QualityTools.AgentObject, Version={0}.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
        private const string STR_QualityToolsCommonVersion = "Microsoft.VisualStudio.QualityTools.Common, Version={0}.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
        private const string STR_QualityToolsTipsUnitTestTip = "Microsoft.VisualStudio.QualityTools.Tips.UnitTest.Tip, Version={0}, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";

        private Assembly _Assembly;
        private ExecuteTestData _Data;
        private Filters _Filters;
        /// <summary>
        /// Fallback major version that GetTypeFromAssembly puts into the templates when no priority
        /// version is given or that lookup fails.
        /// </summary>
        private string _Version = "10";
        /// <summary>
        /// Full version put into the tip template by EnumerateTests; SetFWVersion replaces it with
        /// the version of the unit test framework an assembly references.
        /// </summary>
        private string _FWVersion = "10.0.0.0";
        /// <summary>
        /// Created on the first read of IsUnderDebugger and reused by every later read.
        /// </summary>
        private CorRuntimeHost _CorRuntimeHost;

        public void Execute(ExecuteTestData data)
        {
            // A null request is ignored, so nothing is logged and no listener is needed.
            if (data == null)
            {
                return;
            }

            _Data = data;
            // Kept for Helper.MarkedByIgnoreAttr, which both FindTestElements and TestFinished
            // call against this assembly.
            _Assembly = UnitTestAssemblyResolver.Load(data.AssemblyLocation);
            _Filters = new Filters(_Data.Filters);

            try
            {
                TestRunConfiguration configuration;
                bool deploymentOk;
                // Also yields the configuration, which may have been replaced by the deployed
                // run's configuration, and whether deployment worked, which steers the directories
                // chosen by GetTestContext.
                List<TestElement> testElements = FindTestElements(data.AssemblyLocation, data, out configuration, out deploymentOk);

                // Null means the tip or its types could not be loaded; an empty list means every
                // test was filtered out or ignored. Either way no adapter is created.
                if (testElements == null || testElements.Count == 0)
                {
                    return;
                }

                IRunContext runContext = GetRunContext(this, configuration, testElements);
                TestContext testContext = GetTestContext(configuration, runContext, deploymentOk);
                // The first element's adapter type is used for all tests run inline on this
                // thread; tests with a timeout get their own adapter in RunTestInExternalThread.
                ITestAdapter adapter = (ITestAdapter)Activator.CreateInstance(Type.GetType(testElements[0].Adapter, true));
                adapter.Initialize(runContext);

                try
                {
                    foreach (TestElement test in testElements)
                    {
                        // A positive timeout moves the test to a separate thread so it can be
                        // stopped; zero, including every case under a debugger, runs it here on
                        // the shared adapter.
                        int timeout = GetTestTimeout(test, configuration);
                        if (timeout > 0)
                        {
                            RunTestInExternalThread(test, runContext, testContext, timeout);
                        }
                        else
                        {
                            adapter.Run(test, testContext);
                        }
                    }
                }
                finally
                {
                    // Cleanup runs once, after every test has run or the loop has thrown.
                    adapter.PreTestRunFinished(runContext);
                    adapter.Cleanup();
                }
            }
            catch (Exception e)
            {
                // Failures while collecting, deploying or running go to the listener instead of
                // propagating; if the adapter had been initialized, its cleanup has already run in
                // the finally block.
                _Data.Listener.LogException(e);
            }
        }

        /// <summary>
        /// Returns the configured timeout only when no debugger is attached. For example, a
        /// configured 30000 gives 30000 normally but 0 while debugging, so a paused test is not
        /// stopped for exceeding its limit.
        /// </summary>
        private int GetTestTimeout(TestElement element, TestRunConfiguration configuration)
        {
            int timeout = configuration.GetTestElementTimeout(element);
            if ((timeout > 0) && (!IsUnderDebugger))
            {
                return timeout;
            }

            return 0;
        }

        /// <summary>
        /// Asks the COM runtime host object, created from the class id, whether a debugger is
        /// attached; only the value 1 counts as attached.
        /// </summary>
        private bool IsUnderDebugger
        {
            get
            {
                try
                {
                    if (_CorRuntimeHost == null)
                    {
                        _CorRuntimeHost = (CorRuntimeHost)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("CB2F6723-AB3A-11D2-9C40-00C04FA30A3E")));
                    }
                    int isUnderDebugger = 0;
                    ((IDebuggerInfo)_CorRuntimeHost).IsDebuggerAttached(out isUnderDebugger);
                    return (isUnderDebugger == 1);
                }
                catch (Exception e)
                {
                    // Any failure to create or query the host is logged when a listener exists and
                    // reported as not attached, so timeouts stay in force.
                    if (_Data != null && _Data.Listener != null)
                    {
                        _Data.Listener.LogException(e);
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs one test on its own thread with a freshly created and initialized adapter, then
        /// waits up to the timeout. A test that finishes in time only has its adapter cleaned up;
        /// one still running is reported as timed out when the adapter supports it, then the run is
        /// stopped, the adapter cleaned up and the thread aborted.
        /// </summary>
        private void RunTestInExternalThread(Microsoft.VisualStudio.TestTools.Common.TestElement test, IRunContext runContext, ITestContext testContext, int testTimeout)
        {
            try
            {
                ITestAdapter adapter = (ITestAdapter)Activator.CreateInstance(Type.GetType(test.Adapter, true));
                adapter.Initialize(runContext);

                Thread stepThread = new Thread(delegate() 
                { 
                    try
                    {
                        // Results from this adapter reach AddResult on this executor through the
                        // shared run context, the same path the inline adapter uses.
                        adapter.Run(test, testContext);
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // Exceptions other than the abort are logged from the worker thread, since
                        // they cannot reach the catch block of the waiting thread.
                        _Data.Listener.LogException(ex);
                    }
                });

                // The worker copies the caller's apartment state so the test runs under the same
                // COM threading model as an inline run would.
                stepThread.SetApartmentState(Thread.CurrentThread.GetApartmentState());
                // As a background thread it does not keep the process alive if it is still running
                // after the abort request.
                stepThread.IsBackground = true;
                stepThread.Start();
                // The timeout is in milliseconds. If the thread finishes in time, its adapter is
                // only cleaned up.
                stepThread.Join(testTimeout);
                // Still alive after Join returned means the timeout elapsed before the test ended.
                if (stepThread.IsAlive)
                {
                    ITimeoutTestAdapter timeoutTestAdapter = adapter as ITimeoutTestAdapter;
                    if (timeoutTestAdapter != null)
                    {
                        timeoutTestAdapter.TestTimeout(test);
                    }

                    adapter.StopTestRun();
                    adapter.Cleanup();
                    
                    stepThread.Abort();
                }
                else
                {
                    adapter.Cleanup();
                }
            }
            catch (Exception e)
            {
                _Data.Listener.LogException(e);
            }
        }

        /// <summary>
        /// Scans the references of the named assembly and copies the version of the first unit test
        /// framework reference into _FWVersion; with no such reference the current value stays.
        /// </summary>
        private void SetFWVersion(string assemblyFile)
        {
            if (string.IsNullOrEmpty(assemblyFile))
            {
                return;
            }

            Assembly assembly = Assembly.Load(assemblyFile);
            if (assembly == null)
            {
                return;
            }

            foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
            {
                if (reference.FullName.StartsWith("Microsoft.VisualStudio.QualityTools.UnitTestFramework"))
                {
                    _FWVersion = reference.Version.ToString();
                    return;
                }
            }

            return;
        }

        /// <summary>
        /// Builds the test context whose directory properties tests read. Deployment directories
        /// are used only when deployment succeeded, a result or configuration directory is known
        /// and the configuration enables deployment; otherwise every directory property points to
        /// the folder holding the test assembly.
        /// </summary>
        private TestContext GetTestContext(TestRunConfiguration configuration, IRunContext runContext, bool deploymentOk)
        {
            TestContext testContext = new TestContext(runContext);
            string directory = _Data.GetProperty("TestResultPath");
            // TestResultPath counts only if it names an existing folder; otherwise the folder of
            // the configuration file is used, and if both are empty the deployment branch is
            // skipped.
            if (string.IsNullOrEmpty(directory) || (!Directory.Exists(directory)))
            {
                directory = _Data.GetProperty("ConfigFileName");
                if (!string.IsNullOrEmpty(directory))
                {
                    directory = Path.GetDirectoryName(directory);
                }
            }

            if ((deploymentOk) && (!string.IsNullOrEmpty(directory)) && (configuration.IsDeploymentEnabled))
            {
                testContext.Properties["DeploymentDirectory"] = configuration.DeploymentRootDirectory;
                testContext.Properties["TestDeploymentDir"] = configuration.RunDeploymentOutDirectory;
                testContext.Properties["TestDir"] = configuration.DeploymentRootDirectory;
                testContext.Properties["TestRunDirectory"] = configuration.DeploymentRootDirectory;
                testContext.Properties["TestRunResultsDirectory"] = configuration.DeploymentRootDirectory;
                testContext.Properties["TestLogsDir"] = configuration.RunDeploymentInDirectory;
                testContext.RunContextVariables.AddStringValue("DeploymentDirectory", configuration.RunDeploymentOutDirectory);
            }
            else
            {
                // For example, an assembly at bin\Tests.dll sets every directory property and the
                // DeploymentDirectory run variable to bin.
                string directoryName = Path.GetDirectoryName(_Data.AssemblyLocation);
                testContext.Properties["DeploymentDirectory"] = directoryName;
                testContext.Properties["TestDeploymentDir"] = directoryName;
                testContext.Properties["TestDir"] = directoryName;
                testContext.Properties["TestRunDirectory"] = directoryName;
                testContext.Properties["TestRunResultsDirectory"] = directoryName;
                testContext.Properties["TestLogsDir"] = directoryName;
                testContext.Properties["TestResultsDirectory"] = directoryName;
                testContext.Properties["ResultsDirectory"] = directoryName;
                testContext.RunContextVariables.AddStringValue("DeploymentDirectory", directoryName);
            }
            

            return testContext;
        }

        /// <summary>
        /// Returns the configuration loaded from the ConfigFileName property, or a default one when
        /// that yields nothing. Every configuration returned is set to run in process without code
        /// coverage.
        /// </summary>
        private TestRunConfiguration GetTestRunConfiguration()
        {
            string configFileName = _Data.GetProperty("ConfigFileName");
            TestRunConfiguration configuration = LoadFromConfigFile(configFileName);

            string directory = _Data.GetProperty("TestResultPath");

            if (configuration == null)
            {
                // The default turns deployment off and sets all timeouts to 0, so GetTestTimeout
                // returns 0 and every test runs inline on the shared adapter.
                configuration = new TestRunConfiguration("CodeRush Test Run Configuration", "CodeRush.testrunconfig");
                configuration.GetType().GetProperty("IsDeploymentEnabled").SetValue(configuration, false, null);
                configuration.TestTimeout = 0;
                configuration.RunTimeout = 0;
                configuration.DeploymentTimeout = 0;
                configuration.AgentNotRespondingTimeout = 0;
            }
            else
            {
                // Without a TestResultPath the folder of the configuration file serves as the base
                // for the deployment root.
                if (string.IsNullOrEmpty(directory))
                {
                    directory = _Data.GetProperty("ConfigFileName");
                    if (!string.IsNullOrEmpty(directory))
                    {
                        directory = Path.GetDirectoryName(directory);
                    }
                }

                if (!string.IsNullOrEmpty(directory))
                {
                    // For example, a base of Results and a deployment root of Run1 give
                    // Results\Run1; Path.Combine returns the second part unchanged when it is
                    // already rooted.
                    configuration.DefaultUserDeploymentRootDirectory = Path.Combine(directory, configuration.DeploymentRootDirectory);
                }
            }

            configuration.GetType().GetProperty("IsExecutedOutOfProc").SetValue(configuration, false, null);
            configuration.GetType().GetProperty("IsCodeCoverageEnabled").SetValue(configuration, false, null);

            return configuration;
        }

        /// <summary>
        /// Loads a run configuration through the static LoadTestRunConfiguration method found by
        /// reflection. Null comes back for an empty name, a missing type or method, or a result
        /// that is not a TestRunConfiguration, and GetTestRunConfiguration then builds its default.
        /// </summary>
        private TestRunConfiguration LoadFromConfigFile(string configFileName)
        {
            if (string.IsNullOrEmpty(configFileName))
            {
                return null;
            }

            Type filePersistence = GetTypeFromAssembly("Microsoft.VisualStudio.TestTools.Common.Xml.XmlFilePersistence", STR_QualityToolsCommonVersion);
            if (filePersistence == null)
            {
                return null;
            }

            MethodInfo loadMethod = filePersistence.GetMethod("LoadTestRunConfiguration", new Type[] { typeof(string) });
            if (loadMethod == null)
            {
                return null;
            }

            return loadMethod.Invoke(null, new object[] { configFileName }) as TestRunConfiguration;
        }


        /// <summary>
        /// Builds the run context handed to adapters: a transparent proxy made from the agent's
        /// RunContext type, the configuration, the elements and the sink that receives results.
        /// </summary>
        private IRunContext GetRunContext(IResultSink resultSink, TestRunConfiguration runConfiguration, List<Microsoft.VisualStudio.TestTools.Common.TestElement> testElements)
        {
            Type moduleType = GetTypeFromAssembly("Microsoft.VisualStudio.TestTools.Agent.RunContext", STR_QualityToolsAgentObject);

            return new RunContextProxy(resultSink, runConfiguration, testElements, moduleType).GetTransparentProxy() as IRunContext;
        }

        /// <summary>
        /// Creates the file copy service used by deployment by invoking the first public
        /// constructor with a single null argument; returns null if there is no public constructor.
        /// </summary>
        private object GetFileService()
        {
            foreach (ConstructorInfo constructor in GetTypeFromAssembly("Microsoft.VisualStudio.TestTools.Common.FileCopyService", STR_QualityToolsCommonVersion).GetConstructors())
            {
                if (constructor.IsPublic)
                {
                    return constructor.Invoke(new object[1]);
                }
            }

            return null;
        }

        /// <summary>
        /// Registers each element with the test management object and creates a test run from their
        /// ids. Null comes back when any input is null or when no three-parameter CreateRun call
        /// succeeds.
        /// </summary>
        private TestRun GetTestRun(TestRunConfiguration configuration, object tmiObject, List<Microsoft.VisualStudio.TestTools.Common.TestElement> testsToRun)
        {
            if ((configuration == null) || (tmiObject == null) || (testsToRun == null))
            {
                return null;
            }

            Type type = tmiObject.GetType();

            // The id and category arrays are parallel, with one entry per element in the order of
            // testsToRun.
            List<TestId> ids = new List<TestId>();
            List<TestListCategoryId> categoryIds = new List<TestListCategoryId>();
            foreach (Microsoft.VisualStudio.TestTools.Common.TestElement element in testsToRun)
            {
                ids.Add(element.Id);
                categoryIds.Add(element.CategoryId);

                // A failure to register one element is skipped so the remaining elements are still
                // added.
                try
                {
                    type.GetMethod("AddTest").Invoke(tmiObject, new object[] { element });
                }
                catch
                {
                }
            }

            foreach (MethodInfo createRun in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                // Each public three-parameter CreateRun overload is tried in turn; the first that
                // returns without throwing supplies the run.
                if ((createRun.Name == "CreateRun") && (createRun.GetParameters().Length == 3))
                {
                    try
                    {
                        return createRun.Invoke(tmiObject, new object[] { ids.ToArray(), categoryIds.ToArray(), configuration }) as TestRun;
                    }
                    catch
                    {
                        continue;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Deploys the run's files with a deployment manager built around the test management
        /// object, then makes the deployment output folder the process's current directory so
        /// relative paths in tests resolve there. Returns false after logging a wrapped exception
        /// on any failure.
        /// </summary>
        private bool DoDeployment(object tmiObject, Microsoft.VisualStudio.TestTools.Common.TestRun testRun, object fileService, IUnitTestExecuteListener listener)
        {
            try
            {
                Type deploymentManager = GetTypeFromAssembly("Microsoft.VisualStudio.TestTools.TestManagement.DeploymentManager", STR_QualityToolsTMIVersion);
                object deploymentManagerObject = null;
                foreach (ConstructorInfo constructor in deploymentManager.GetConstructors())
                {
                    deploymentManagerObject = constructor.Invoke(new object[] { tmiObject });
                }

                deploymentManager.GetMethod("DoDeployment").Invoke(deploymentManagerObject, new object[] { testRun, fileService });
                System.IO.Directory.SetCurrentDirectory(testRun.RunConfiguration.RunDeploymentOutDirectory);
            }
            catch (Exception e)
            {
                Exception en = new Exception("The deployment has failed. Please check the test configuration options for x32 or x64 bit hosts.", e);
                listener.LogException(en);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Collects the elements to run in a fixed order: configuration, enumeration,
        /// classification, optional deployment, reporting the counts, then reporting the ignored
        /// tests.
        /// </summary>
        private List<Microsoft.VisualStudio.TestTools.Common.TestElement> FindTestElements(string assemblyPath, ExecuteTestData data, out TestRunConfiguration configuration, out bool deploymentOk)
        {
            deploymentOk = true;

            configuration = GetTestRunConfiguration();
            List<NativeTestMethod> ignoredTests = new List<NativeTestMethod>();
            object tmiObject;
            ICollection elements = EnumerateTests(assemblyPath, data, out tmiObject);
            if (elements == null)
            {
                return null;
            }

            List<NativeTestMethod> allTests = new List<NativeTestMethod>();
            List<Microsoft.VisualStudio.TestTools.Common.TestElement> testsForRun = new List<Microsoft.VisualStudio.TestTools.Common.TestElement>();
            bool runIgnoredTests = _Filters.RunIgnoredTests;

            foreach (Microsoft.VisualStudio.TestTools.Common.TestElement element in elements)
            {
                // Elements with no matching native test are dropped entirely and counted nowhere.
                NativeTestMethod test = Helper.GetNativeTestMethod(element);
                if (test == null)
                {
                    continue;
                }

                // Counted before filtering, so the first count reported covers tests that are
                // filtered out as well.
                allTests.Add(test);
                if (!_Filters.Filter(element))
                {
                    continue;
                }

                // For example, 10 mapped elements of which 8 pass the filter and 2 carry the
                // ignore attribute give counts of 10 and 6, and the 2 are reported as ignored.
                if (!runIgnoredTests && Helper.MarkedByIgnoreAttr(element, _Assembly))
                {
                    ignoredTests.Add(test);
                    continue;
                }

                testsForRun.Add(element);
            }

            if (configuration.IsDeploymentEnabled == true)
            {
                Microsoft.VisualStudio.TestTools.Common.TestRun testRun = GetTestRun(configuration, tmiObject, testsForRun);
                object fileService = GetFileService();
                IUnitTestExecuteListener listener = null;
                if (_Data != null)
                {
                    listener = _Data.Listener;
                }

                if (DoDeployment(tmiObject, testRun, fileService, listener))
                {
                    // The deployed run's configuration replaces the loaded one, so the test
                    // context and timeouts use its deployment directories.
                    configuration = testRun.RunConfiguration;
                }
                else
                {
                    // The loaded configuration is kept; GetTestContext then falls back to the
                    // assembly folder.
                    deploymentOk = false;
                }
            }

            _Data.Listener.WriteCollectingTestsFinished(allTests.Count, testsForRun.Count);
            _Data.Listener.SetCollectedTests(allTests, testsForRun.Count, _Data.ProviderName, _Data.ProjectName);

            foreach (NativeTestMethod test in ignoredTests)
            {
                // Ignored tests are reported with no adapter result, so SendFeedBack sends no
                // output for them.
                SendFeedBack(null, test, new DevExpress.CodeRush.Core.Testing.TestResult(DevExpress.CodeRush.Core.Testing.TestStatus.Ignored));
            }

            return testsForRun;
        }

        /// <summary>
        /// Loads the unit test tip for _FWVersion, creates it around a new test management object
        /// and asks it to load the assembly. The management object is returned through tmiObject
        /// for GetTestRun and DoDeployment; null comes back if the tip assembly or the management
        /// type cannot be found.
        /// </summary>
        private ICollection EnumerateTests(string assemblyFile, ExecuteTestData data, out object tmiObject)
        {
            tmiObject = null;

            Assembly tipsUnitTestAssembly = null;
            tipsUnitTestAssembly = UnitTestAssemblyResolver.Load(string.Format(STR_QualityToolsTipsUnitTestTip, _FWVersion));
   
            if (tipsUnitTestAssembly == null)
            {
                _Data.Listener.WriteLineToOutput("Not found assembly " + string.Format(STR_QualityToolsTipsUnitTestTip, _FWVersion));
                return null;
            }

            // The 64-bit registry and type patches must be in place before the tip is created,
            // since the tip reads them.
            PatchTestTypes();

            Type unitTestTipType = tipsUnitTestAssembly.GetType("Microsoft.VisualStudio.TestTools.TestTypes.Unit.UnitTestTip");
            Type tmiType = GetTypeFromAssembly("Microsoft.VisualStudio.TestTools.TestManagement.Tmi", STR_QualityToolsTMIVersion);
            if (tmiType == null)
            {
                return null;
            }
            // The interface type is looked up first in the major version of the assembly that
            // actually supplied the management type, then in the default version.
            Type iTmiType = GetTypeFromAssembly("Microsoft.VisualStudio.TestTools.Common.ITmi", STR_QualityToolsCommonVersion, tmiType.Assembly.GetName().Version.Major.ToString());
            ConstructorInfo unitTestTipConstr = unitTestTipType.GetConstructor(new Type[] { iTmiType });

            Type eventType = tmiType.GetNestedType("TmiWarningEventHandler");
            // The management object is created with a null warning handler.
            tmiObject = tmiType.GetConstructor(new Type[] { eventType }).Invoke(new object[] { null });

            ITip tip = (ITip)unitTestTipConstr.Invoke(new object[] { tmiObject });
            ProjectData project = new ProjectData(System.Guid.NewGuid(), "Solution", data.ProjectName, Path.GetDirectoryName(data.AssemblyLocation));

            Type eqtThreadDataType = GetTypeFromAssembly("Microsoft.VisualStudio.TestTools.Utility.EqtThreadData", STR_QualityToolsCommonVersion);
            MethodInfo perThreadDataSetter = eqtThreadDataType.GetMethod("SetData", BindingFlags.NonPublic | BindingFlags.Static);
            // NoIsolation is set on the per-thread data only for the duration of Load and reset in
            // the finally block, even when Load throws.
            perThreadDataSetter.Invoke(null, new object[] { "NoIsolation", true});
            try
            {
                return tip.Load(assemblyFile, project, new WarningHandler(_Data.Listener));
            }
            finally
            {
                perThreadDataSetter.Invoke(null, new object[] { "NoIsolation", false });
            }
        }

        private static bool Is64Process()
        {
            // Pointers are 8 bytes wide only in a 64-bit process.
            return (IntPtr.Size == 8);
        }

        /// <summary>
        /// Rewrites a static registry path property to its 32-bit view; for example, Software\X
        /// becomes Software\Wow6432Node\X. Every occurrence of Software\ is replaced, and an empty
        /// or missing value is left alone.
        /// </summary>
        private void PatchRegistryConstPropertyFor64BitProcess(Type regConstType, string propertyName)
        {
            string str = regConstType.GetProperty(propertyName).GetValue(null, null) as string;
            if (!string.IsNullOrEmpty(str))
            {
                str = str.Replace(@"Software\", @"Software\Wow6432Node\");
                regConstType.GetProperty(propertyName).SetValue(null, str, null);
            }
        }

        /// <summary>
        /// In a 64-bit process only, redirects the test tools' registry roots to the 32-bit view,
        /// copies the patched default root into the configuration helper and clears its cached
        /// configurations, then discards and rebuilds the cached collection of test types so it is
        /// read from the patched roots. Failures are logged, not thrown, and enumeration continues.
        /// </summary>
        private void PatchTestTypes()
        {
            if (!Is64Process())
            {
                return;
            }

            try
            {
                Type regConstType = GetTypeFromAssembly("Microsoft.VisualStudio.TestTools.Common.RegistryConstants", STR_QualityToolsCommonVersion);
                if (regConstType != null)
                {
                    PatchRegistryConstPropertyFor64BitProcess(regConstType, "ApplicationRoot");
                    PatchRegistryConstPropertyFor64BitProcess(regConstType, "DefaultRoot");
                }

                Type testConfigHelperType = GetTypeFromAssembly("Microsoft.VisualStudio.TestTools.Common.TestConfigHelper", STR_QualityToolsCommonVersion);
                if (testConfigHelperType != null)
                {
                    string str2 = (regConstType.GetProperty("DefaultRoot").GetValue(null, null)) as string;
                    if (!string.IsNullOrEmpty(str2))
                    {
                        FieldInfo field = testConfigHelperType.GetField("s_defaultRelativeRootString", BindingFlags.NonPublic | BindingFlags.Static);
                        if (field != null)
                        {
                            field.SetValue(null, str2);
                        }
                    }

                    FieldInfo info2 = testConfigHelperType.GetField("s_rootToConfig", BindingFlags.NonPublic | BindingFlags.Static);
                    if (info2 != null)
                    {
                        IDictionary dictionary = (info2.GetValue(null)) as IDictionary;
                        if (dictionary != null)
                        {
                            dictionary.Clear();
                        }
                    }
                }

                Type testTypeInfoCollectionType = GetTypeFromAssembly("Microsoft.VisualStudio.TestTools.Common.TestTypeInfoCollection", STR_QualityToolsCommonVersion);
                if (testTypeInfoCollectionType != null)
                {
                    FieldInfo infoCollectionField = testTypeInfoCollectionType.GetField("s_testTypeInfoCollection", BindingFlags.NonPublic | BindingFlags.Static);
                    if (infoCollectionField != null)
                    {
                        infoCollectionField.SetValue(null, null);
                    }

                    PropertyInfo instancePropertyInfo = testTypeInfoCollectionType.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
                    if (instancePropertyInfo != null)
                    {
                        // Reading Instance after clearing the field rebuilds the collection at
                        // once.
                        instancePropertyInfo.GetValue(null, null);
                    }
                }
            }
            catch (Exception exception)
            {
                if ((_Data != null) && (_Data.Listener != null))
                {
                    _Data.Listener.LogException(new Exception("Can not find correct test types under x64 process.", exception));
                }
            }
        }

        /// <summary>
        /// Converts one adapter result into the host's result type and sends it on. Results
        /// arriving before Execute has set _Filters and _Assembly are dropped.
        /// </summary>
        private void TestFinished(Microsoft.VisualStudio.TestTools.Common.TestResult result)
        {
            if ((result == null) || (_Filters == null) || (_Assembly == null))
            {
                return;
            }

            Microsoft.VisualStudio.TestTools.Common.TestElement element = result.Test as Microsoft.VisualStudio.TestTools.Common.TestElement;
            NativeTestMethod test = Helper.GetNativeTestMethod(result.Test as Microsoft.VisualStudio.TestTools.Common.TestElement);
            // The ignore decision is made the same way as in FindTestElements, so the converted
            // result can be marked as ignored.
            bool isIgnored = !_Filters.RunIgnoredTests && Helper.MarkedByIgnoreAttr(element, _Assembly);
            DevExpress.CodeRush.Core.Testing.TestResult dxTestResult = Helper.GetTestResult(result, isIgnored);
            SendFeedBack(result, test, dxTestResult);                   
        }

        /// <summary>
        /// Sends a converted result to the listener, first passing on the adapter's error output,
        /// standard output and debug trace when an adapter result exists. A null converted result
        /// sends nothing.
        /// </summary>
        private void SendFeedBack(Microsoft.VisualStudio.TestTools.Common.TestResult result, NativeTestMethod test, DevExpress.CodeRush.Core.Testing.TestResult dxTestResult)
        {
            if (dxTestResult == null)
            {
                return;
            }

            if (result != null)
            {
                _Data.Listener.ErrorOutput(result.StdErr);
                _Data.Listener.ConsoleOutput(result.StdOut);
                _Data.Listener.ConsoleOutput(result.DebugTrace);
            }

            _Data.Listener.TestExecuteFinished(test, dxTestResult, _Data.ProjectName);
        }

        /// <summary>
        /// Resolves a type by name from an assembly built from a template, trying the priority
        /// version first and then _Version. For example, priority "11" with no such assembly falls
        /// back to "10"; null comes back when both lookups throw.
        /// </summary>
        private Type GetTypeFromAssembly(string typeName, string assemblyFullName, string priorityVersion = null)
        {
            Type type = null;

            if (!string.IsNullOrEmpty(priorityVersion))
            {
                try
                {
                    type = Type.GetType(typeName + ", " + string.Format(assemblyFullName, priorityVersion), true);
                }
                catch
                {
                }
            }

            if (type != null)
            {
                return type;
            }

            try
            {
                type = Type.GetType(typeName + ", " + string.Format(assemblyFullName, _Version), true);
            }
            catch
            {
            }

            return type;
        }
   
        #region IResultSink

        /// <summary>
        /// Forwards each result in the array one at a time through AddResult.
        /// </summary>
        public void AddResults(Microsoft.VisualStudio.TestTools.Common.TestResult[] innerResults)
        {
            foreach (Microsoft.VisualStudio.TestTools.Common.TestResult result in innerResults)
            {
                AddResult(result);
            }
        }

        /// <summary>
        /// Aggregated results with inner results are unwrapped recursively, so nested aggregations
        /// are flattened and only the leaves reach TestFinished; an aggregation with no inner
        /// results is treated as a plain result if it is one.
        /// </summary>
        public void AddResult(TestMessage testMessage)
        {
            TestResultAggregation results = testMessage as TestResultAggregation;
            if (results != null)
            {
                Microsoft.VisualStudio.TestTools.Common.TestResult[] innerResults = results.InnerResults;
                if (innerResults != null && innerResults.Length > 0)
                {
                    foreach (Microsoft.VisualStudio.TestTools.Common.TestResult tr in innerResults)
                    {
                        AddResult(tr);
                    }
                    return;
                }
            }

            Microsoft.VisualStudio.TestTools.Common.TestResult testResult = testMessage as Microsoft.VisualStudio.TestTools.Common.TestResult;
            if (testResult != null)
            {
                TestFinished(testResult);
            }
        }
        #endregion
    }
}
