/*
 * Discovers the xUnit test cases of one assembly, filters them and reports them to a CodeRush test
 * listener. CollectTestCases runs discovery with the discoverer as its own message sink, so
 * OnMessage fills the shared testCases list before any filtering starts. While classes are
 * searched, the process working directory is switched to the assembly's folder and then restored.
 * Selected cases are grouped by reflected method. The listener hears about every method seen,
 * selected or not, plus the number of methods that still have selected cases.
 */
using DevExpress.CodeRush.Core.Testing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
namespace CR_xUnitTesting
{
    internal class Discoverer : XunitTestFrameworkDiscoverer, IMessageSink
    {
        private IUnitTestExecuteListener listener;
        private IEnumerable<ITestFilter> filters;
        private string providerName;
        private string projectName;
        /// <summary>
        /// Saved by BeginPreserveWorkingFolder and put back by EndPreserveWorkingFolder, so the two
        /// must run in that order.
        /// </summary>
        private string originalWorkingFolder;
        /// <summary>
        /// Filled by OnMessage during FindTests; CollectTestCases replaces it first, so each call
        /// starts from an empty list.
        /// </summary>
        private List<ITestCase> testCases;

        /// <summary>
        /// The base discoverer gets a null source-information provider and a null diagnostic sink.
        /// </summary>
        public Discoverer(IAssemblyInfo assemblyInfo, IUnitTestExecuteListener listener, IEnumerable<ITestFilter> filters, string providerName, string projectName) :
            base(assemblyInfo, new NullSourceInformationProvider(), new Xunit.Sdk.NullMessageSink(), null)
        {
            this.listener = listener;
            this.filters = filters;
            this.providerName = providerName;
            this.projectName = projectName;
        }

        /// <summary>
        /// An exception from one class is swallowed and reported as true, so discovery moves on to
        /// the next type instead of stopping.
        /// </summary>
        private bool FindTestsForTypeAndWrapExceptionsWrapper(ITestClass testClass, bool includeSourceInformation, MessageBus messageBus, ITestFrameworkDiscoveryOptions options)
        {
            try
            {
                return FindTestsForType(testClass, includeSourceInformation, messageBus, options);
            }
            catch
            {
                // ignore
                return true;
            }
        }

        private void BeginPreserveWorkingFolder(IAssemblyInfo assemblyInfo)
        {
            originalWorkingFolder = System.IO.Directory.GetCurrentDirectory();
            // An empty AssemblyPath leaves the directory unchanged, but EndPreserveWorkingFolder
            // still resets it to the saved value.
            if (!string.IsNullOrEmpty(assemblyInfo.AssemblyPath))
                System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(assemblyInfo.AssemblyPath));
        }

        private void EndPreserveWorkingFolder()=> System.IO.Directory.SetCurrentDirectory(originalWorkingFolder);

        /// <summary>
        /// Walks the assembly's test classes on this thread, from the test assembly's folder; the
        /// message bus delivers every discovered case before it is disposed.
        /// </summary>
        private void FindTests(bool includeSourceInformation, IMessageSink discoveryMessageSink, ITestFrameworkDiscoveryOptions discoveryOptions)
        {
            BeginPreserveWorkingFolder(AssemblyInfo);
            try
            {
                using (var messageBus = new MessageBus(discoveryMessageSink))
                    foreach (var type in AssemblyInfo.GetTypes(false).Where(t => !t.IsAbstract || t.IsSealed))
                        if (!FindTestsForTypeAndWrapExceptionsWrapper(CreateTestClass(type), includeSourceInformation, messageBus, discoveryOptions))
                            break;
            }
            finally
            {
                EndPreserveWorkingFolder();
            }
        }

        public List<ITestCase> CollectTestCases()
        {
            testCases = new List<ITestCase>();
            listener.WriteCollectingTests();
            FindTests(false, this, TestFrameworkOptions.ForDiscovery());

            var collectedTests = new Dictionary<MethodInfo, List<ITestCase>>();
            var cachedMethodInfos = new Dictionary<MethodInfo, NativeTestMethod>();
            var methodFilters = new Filters(filters);
            foreach (var testCase in testCases)
            {
                var methodInfo = Helper.GetTestCaseMethodInfo(testCase);
                if (methodFilters.Filter(testCase))
                {
                    List<ITestCase> cases;
                    if (collectedTests.TryGetValue(methodInfo, out cases) && cases != null)
                        cases.Add(testCase);
                    else
                    {
                        cases = new List<ITestCase>();
                        cases.Add(testCase);
                        collectedTests[methodInfo] = cases;
                    }
                }

                // Runs for every case, selected or not, so all methods reach the listener; three
                // theory rows of one method add just one entry.
                if (!cachedMethodInfos.ContainsKey(methodInfo))
                {
                    var nativeTestMethod = Helper.GetNativeTestMethod(testCase);
                    if (nativeTestMethod != null)
                        cachedMethodInfos[methodInfo] = nativeTestMethod;
                }
            }

            listener.WriteCollectingTestsFinished(cachedMethodInfos.Count, collectedTests.Count);
            listener.SetCollectedTests(cachedMethodInfos.Values.ToList(), collectedTests.Count, providerName, projectName);

            var results = new List<ITestCase>();
            // The predicate always returns false, so Any visits every group and flattens them all
            // into results.
            collectedTests.Values.Any(x => { results.AddRange(x); return false; });
            return results;
        }

        bool IMessageSink.OnMessage(IMessageSinkMessage message)
        {
            if (message is ITestCaseDiscoveryMessage discovery)
                testCases.AddRange(discovery.TestCases);

            // Returning true tells xUnit to keep sending messages.
            return true;
        }
    }
}
