using DevExpress.CodeRush.Core.Testing;
using Microsoft.VisualStudio.TestPlatform.Core;
using Microsoft.VisualStudio.TestPlatform.Core.Internal;
using Microsoft.VisualStudio.TestPlatform.Core.TestPluginsFramework;
using Microsoft.VisualStudio.TestPlatform.ObjectModel;
using Microsoft.VisualStudio.TestPlatform.ObjectModel.Adapter;
using Microsoft.VisualStudio.TestPlatform.ObjectModel.Logging;
using Microsoft.VisualStudio.TestPlatform.ObjectModel.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CR_VSTesting
{
  /// <summary>
  /// Bridges a CodeRush test request to the VS test platform: discovers MSTest cases in one
  /// assembly, filters them, runs them and reports through the request's listener. It is its own
  /// discovery sink and message logger.
  /// </summary>
  public class Executor : IUnitTestNativeExecutor, ITestCaseDiscoverySink, IMessageLogger
  {
    private Assembly _Assembly;
    private ExecuteTestData _Data;
    private Filters _Filters;
    /// <summary>
    /// Non-null only while LoadTests is discovering; outside that window SendTestCase drops every
    /// case.
    /// </summary>
    private List<TestCase> discoveriedTests;

    #region ITestCaseDiscoverySink Members
    void ITestCaseDiscoverySink.SendTestCase(TestCase discoveredTest)
    {
      if (discoveriedTests == null || discoveredTest == null)
        return;

      // Discoverers may report the same test more than once; a case whose Id or fully qualified
      // name is already collected is dropped, so the first report wins.
      if (discoveriedTests.Any(x => x.Id == discoveredTest.Id || x.FullyQualifiedName == discoveredTest.FullyQualifiedName))
        return;

      discoveriedTests.Add(discoveredTest);
    }

    #endregion

    #region IMessageLogger Members

    /// <summary>
    /// Discovery messages are deliberately discarded; failures surface only through exceptions.
    /// </summary>
    void IMessageLogger.SendMessage(TestMessageLevel testMessageLevel, string message)
    {
    }

    #endregion

    /// <summary>
    /// A null request does nothing. Any exception after the assembly is loaded goes to the listener
    /// instead of propagating.
    /// </summary>
    public void Execute(ExecuteTestData data)
    {
      if (data == null)
        return;

      _Data = data;

      //Load assembly from stub
      _Assembly = UnitTestAssemblyResolver.Load(data.AssemblyLocation);

      //Prepare filter
      _Filters = new Filters(_Data.Filters);

      //Execute
      try
      {
        //Init
        InitExtensions(data);

        //Run
        RunSettings settings = GetSettings(data);
        // Filtering inside CollectTestCases already reports collected counts and ignored tests to
        // the listener, so this must come before Run.
        IEnumerable<TestCase> tests = CollectTestCases(data, settings);
        Run(data, settings, tests);
      }
      catch (System.Exception ex)
      {
        //Send exception
        _Data.Listener.LogException(ex);
      }
    }

    private void Run(ExecuteTestData data, RunSettings settings, IEnumerable<TestCase> testCases)
    {
      // With nothing left after filtering, no execution manager is created and no run is reported.
      if (!testCases.Any())
        return;

      //Create an execution context with following 
      TestExecutionContext context = new TestExecutionContext(   
        1 //We poll for messages after running each N tests
      , new TimeSpan(0, 0, 0, 0, 500) //Timeout for collecting batches of data from vstest
      , false
      , true //Keep the execution context after run is completed to ensure code coverage
      , false //No code coverage enabled as we are not going to generate coverage report for this test run
      , false //Not designMode
      , false //We enable tracing in vstest, this option is not useful as adapter
      , null //no working directory required as all the deployment availble in current directory
, null);
      
      //Read test run config
      ISettingsProvider runConfigProvider = settings.GetSettings("RunConfiguration");
      // The RunConfiguration provider's "Settings" property is read by reflection; if either is
      // missing the context keeps its default configuration.
      if (runConfigProvider != null)
      {
        PropertyInfo pi = runConfigProvider.GetType().GetProperty("Settings");
        if (pi != null)
          context.TestRunConfiguration = pi.GetValue(runConfigProvider, null) as RunConfiguration;
      }

      //Let's create a log
      var log = new TestRunLog(data);

      //Create execution manager
      using (var testExecutionManager = new TestExecutionManager())
      {
        //Run tests across data samples
        testExecutionManager.RunTestsAsync(
          testCases, 
          settings, 
          context, 
          null, //test case log 
          log,  //test run log
          null); //no particular TestFramework

        //wait for tests to finish ;)
        log.WaitForFinish();
      }
    }
    
    /// <summary>
    /// Registers the VSTestIntegration extension from the framework's Extensions folder so the
    /// MSTest discoverer and executor can be found.
    /// </summary>
    private void InitExtensions(ExecuteTestData data)
    {
      //Get path to extensions
      string frameworkPath = data.FrameworkPath;
      string dllPath = GetExtensionPath(frameworkPath, "Microsoft.VisualStudio.TestPlatform.Extensions.VSTestIntegration.dll");
      TestPluginCache.UseAdditionalExtensions(new List<string>() { dllPath }, false);
    }
    
    /// <summary>
    /// For a framework path "C:\VS", the result is "C:\VS\Extensions\&lt;fileName&gt;".
    /// </summary>
    private string GetExtensionPath(string frameworkPath, string fileName)
    {
      return Path.Combine(Path.Combine(frameworkPath, "Extensions"), fileName);
    }

    /// <summary>
    /// Discovery covers only the single requested assembly.
    /// </summary>
    private IEnumerable<TestCase> CollectTestCases(ExecuteTestData data, RunSettings settings)
    {
      //Let's load the briged adapter assembly from stub assembly
      List<string> assemblyLocations = new List<string>();
      assemblyLocations.Add(data.AssemblyLocation);

      //Load tests
      IEnumerable<TestCase> tests = LoadTests(assemblyLocations, settings);

      //Filter tests
      tests = FiilterTestCases(tests);

      return tests;
    }
    
    private RunSettings GetSettings(ExecuteTestData data)
    {
      //Get test result folder
      string resultFolder = data.GetProperty("TestResultPath");

     //Check config settings
      string filename = data.GetProperty("ConfigFileName");
      string runSettingsText = null;
      // A config file is used only if it exists and ends in ".runsettings"; an unreadable file
      // falls back to the generated settings.
      if(!string.IsNullOrEmpty(filename) && File.Exists(filename) && Path.GetExtension(filename) == ".runsettings")
      {
        try
        {
          runSettingsText = File.ReadAllText(filename);
        }
        catch
        {
          runSettingsText = null;
        }
      }

      //Create runsettings
      if(string.IsNullOrEmpty(runSettingsText))
      {
        //Ensure test result folder
        string resultDirectory = Path.Combine(resultFolder, "TestResults");
        // Default settings put results in <TestResultPath>\TestResults; the path is XML-escaped
        // because it is inserted into element text.
        runSettingsText = string.Format(@"<?xml version=""1.0"" encoding=""utf-16""?>
                   <RunSettings>
                     <RunConfiguration>
                       <ResultsDirectory>{0}</ResultsDirectory>
                       <TargetPlatform>X86</TargetPlatform>
                       <TargetFrameworkVersion>Framework45</TargetFrameworkVersion>
                     </RunConfiguration>
                   </RunSettings>",
          System.Security.SecurityElement.Escape(resultDirectory));
      }
      
      RunSettings settings = new RunSettings();
      settings.LoadSettingsXml(runSettingsText);
      return settings;
    }

    /// <summary>
    /// Resets the sink list, runs discovery, then clears it again in finally so late SendTestCase
    /// calls after return are ignored.
    /// </summary>
    private TestCase[ ] LoadTests(System.Collections.Generic.IEnumerable<string> sources, IRunSettings settings)
    {
      //Collect tests
      discoveriedTests = new List<TestCase>( );

      //Set test execution is retargeted
      ConfigurationManager.AppSettings[ "TestProjectRetargetTo35Allowed" ] = bool.TrueString;
      // AppSettings is changed process-wide before discovery and is not restored afterwards.
      try
      {
        //Get Test Discoverers
        IEnumerable<LazyExtension<ITestDiscoverer, ITestDiscovererCapabilities>> discoverers =
        DiscoveryManager.LoadExtensions(false);

        //Create discovery context
        DiscoveryContext discoveryContext = new DiscoveryContext( );

        //Set run settings
        typeof(DiscoveryContext).GetProperty("RunSettings", BindingFlags.Instance | BindingFlags.Public).SetValue(discoveryContext, settings, new object[0]);

        //Discover tests for each data source
        foreach (LazyExtension<ITestDiscoverer, ITestDiscovererCapabilities> discoverer in discoverers)
        {
          // Only the MSTest discoverer is used; other installed discoverers are skipped, and one
          // that throws is ignored so discovery still returns what it collected.
          try
          {
            if (discoverer.Value.GetType().Name == "MSTestDiscoverer")
              discoverer.Value.DiscoverTests(sources, discoveryContext, this, this);
          }
          catch
          {
            //Just skip failed discoverer
          }
        }

        return discoveriedTests.ToArray( );
      }
      finally
      {
        discoveriedTests = null;
      }
    }

    /// <summary>
    /// Every case that maps to a native method counts toward the total, even if filtered out; only
    /// matched, enabled (or force-enabled) cases are returned.
    /// </summary>
    private List<TestCase> FiilterTestCases(IEnumerable<TestCase> tests)
    {
      //Get tests from each assembly
      List<NativeTestMethod> ignoredTests = new List<NativeTestMethod>();
      List<NativeTestMethod> allTests = new List<NativeTestMethod>();
      List<TestCase> filtered = new List<TestCase>();
      bool runIgnoredTests = _Filters.RunIgnoredTests;
      foreach (TestCase msTest in tests)
      {
        //First see if test class need to be instantiated
        NativeTestMethod nativeMethod = Helper.GetNativeTestMethod(msTest);
        // Only reached if GetNativeTestMethod returns null; such a case is neither counted nor
        // run.
        if (nativeMethod == null)
          continue;

        allTests.Add(nativeMethod);

        //Test if test can be added to filter
        if (_Filters.Filter(msTest))
        {
          //Let's see if test is enabled
          if (!Helper.IsEnabled(msTest))
          {
            //Should run test?
            if (runIgnoredTests)
              Helper.ForceEnable(msTest);
            else
            {
              //Is not added to filter
              ignoredTests.Add(nativeMethod);
              // A disabled test that matched a filter is reported as Ignored below instead of
              // being run.
              continue;
            }
          }

          //Add to filter
          filtered.Add(msTest);
        }
      }

      //Send discovery finished
      _Data.Listener.WriteCollectingTestsFinished(allTests.Count, filtered.Count);
      // Counts are sent before the ignored-test results so the listener knows the totals first.
      _Data.Listener.SetCollectedTests(allTests, filtered.Count, _Data.ProviderName, _Data.ProjectName);

      //Set ignored tests
      foreach (var nativeMethod in ignoredTests)
        SendFeedBack(nativeMethod, new DevExpress.CodeRush.Core.Testing.TestResult(DevExpress.CodeRush.Core.Testing.TestStatus.Ignored));
      
      return filtered;
    }
 
    /// <summary>
    /// A null result is not reported, so no finished event goes out for it.
    /// </summary>
    private void SendFeedBack(NativeTestMethod test, DevExpress.CodeRush.Core.Testing.TestResult dxTestResult)
    {
      if (dxTestResult == null)
        return;

      //Send feed back
      _Data.Listener.TestExecuteFinished(test, dxTestResult, _Data.ProjectName);
    }

                  
  }
}
