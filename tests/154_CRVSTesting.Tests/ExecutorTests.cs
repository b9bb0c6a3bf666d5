using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Internal;
using System.IO;
using System.Linq;
using System.Reflection;
using DevExpress.CodeRush.Core.Testing;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;

namespace CR_VSTesting.Tests
{
  public class ExecutorTests
  {
    /// <summary>The MSTest assembly the runner under test discovers and runs.</summary>
    const string SampleSource = @"
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
namespace Samples {
  [TestClass]
  public class Calculator {
    [TestMethod] public void Adds() { Assert.AreEqual(2, 1 + 1); }
    [TestMethod] public void Fails() { Assert.AreEqual(3, 1 + 1); }
    [TestMethod, Ignore] public void NotReady() { }
    [TestMethod, TestCategory(""Slow"")] public void Prints() { Console.WriteLine(""hello from the test""); }
  }
}";

    static readonly Lazy<string> Sample = new Lazy<string>(BuildSample);

    static ExecutorTests()
    {
      // The runner sets an application setting before discovery, in memory. Mono's configuration
      // hands out a new read-only copy of the settings at each read, so the test's process gets
      // settings that can be changed.
      var configurationSystem = (IInternalConfigSystem)typeof(ConfigurationManager)
        .GetProperty("ConfigurationSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
      typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.Static | BindingFlags.NonPublic)
        .Invoke(null, new object[] { new ChangeableSettings(configurationSystem) });
    }

    class ChangeableSettings : IInternalConfigSystem
    {
      readonly IInternalConfigSystem _System;
      readonly NameValueCollection _AppSettings;

      public ChangeableSettings(IInternalConfigSystem system)
      {
        _System = system;
        _AppSettings = new NameValueCollection((NameValueCollection)system.GetSection("appSettings"));
      }

      public object GetSection(string configKey) { return configKey == "appSettings" ? _AppSettings : _System.GetSection(configKey); }
      public void RefreshConfig(string sectionName) { _System.RefreshConfig(sectionName); }
      public bool SupportsUserConfig { get { return _System.SupportsUserConfig; } }
    }

    /// <summary>
    /// Compiles the sample into a folder of its own, beside the MSTest framework it is built against.
    /// </summary>
    static string BuildSample()
    {
      string folder = Path.Combine(Path.GetTempPath(), "154_CRVSTesting.Tests", Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      string framework = typeof(Microsoft.VisualStudio.TestTools.UnitTesting.TestClassAttribute).Assembly.Location;
      File.Copy(framework, Path.Combine(folder, Path.GetFileName(framework)));
      var refs = new List<MetadataReference>
      {
        MetadataReference.CreateFromFile(typeof(object).Assembly.Location),
        // The framework is built against the contract assemblies.
        MetadataReference.CreateFromFile(Assembly.Load("System.Runtime").Location),
        MetadataReference.CreateFromFile(framework),
      };
      var compilation = CSharpCompilation.Create("Samples", new[] { CSharpSyntaxTree.ParseText(SampleSource) }, refs,
        new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
      string path = Path.Combine(folder, "Samples.dll");
      var result = compilation.Emit(path);
      Assert.True(result.Success, string.Join(Environment.NewLine, result.Diagnostics));
      return path;
    }

    class Listener : IUnitTestExecuteListener
    {
      public readonly Dictionary<string, TestResult> Results = new Dictionary<string, TestResult>();
      public readonly List<NativeTestMethod> Collected = new List<NativeTestMethod>();
      public readonly List<string> Output = new List<string>();
      public readonly List<Exception> Errors = new List<Exception>();
      public int Filtered;
      public void ConsoleOutput(string text) { Output.Add(text); }
      public void ErrorOutput(string text) { }
      public void TestExecuteStarted(NativeTestMethod test, string project) { }
      public void TestExecuteFinished(NativeTestMethod test, TestResult result, string project) { Results[test.Name] = result; }
      public void SetCollectedTests(IEnumerable<NativeTestMethod> tests, int filteredCount, string providerName, string project)
      {
        Collected.AddRange(tests);
        Filtered = filteredCount;
      }
      public void LogException(Exception ex) { Errors.Add(ex); }
      public void WriteCollectingTests() { }
      public void WriteCollectingTestsFinished(int totalFound, int filtered) { }
      public void WriteLineToOutput(string text) { }
    }

    // The IDE's ProjectData fills these; its setters are internal to the core. The framework path is the
    // test platform's folder, whose Extensions folder holds the MSTest adapter.
    static ExecuteTestData Data(Listener listener, params ITestFilter[] filters)
    {
      var data = new ExecuteTestData();
      void Set(string name, object value) => typeof(ExecuteTestData).GetProperty(name).SetValue(data, value);
      Set("AssemblyLocation", Sample.Value);
      Set("FrameworkPath", AppDomain.CurrentDomain.BaseDirectory);
      Set("Filters", filters);
      Set("Listener", listener);
      Set("ProviderName", "MSTest");
      Set("ProjectName", "Samples");
      data.AddProperty("TestResultPath", Path.GetDirectoryName(Sample.Value));
      return data;
    }

    [Fact]
    public void RunsTheTestsOfTheFilteredClass()
    {
      var listener = new Listener();
      new Executor().Execute(Data(listener, new TypeTestFilter("Samples.Calculator")));

      Assert.Empty(listener.Errors);
      Assert.Equal(new[] { "Adds", "Fails", "NotReady", "Prints" }, listener.Collected.Select(t => t.Name).OrderBy(n => n));
      Assert.All(listener.Collected, t => Assert.Equal("Samples.Calculator", t.TypeFullName));
      Assert.Equal(TestStatus.Passed, listener.Results["Adds"].Status);
      Assert.Equal(TestStatus.Ignored, listener.Results["NotReady"].Status);
      Assert.Equal(TestStatus.Passed, listener.Results["Prints"].Status);
      Assert.Contains(listener.Output, text => text.Contains("hello from the test"));
      var failed = listener.Results["Fails"];
      Assert.Equal(TestStatus.Failed, failed.Status);
      Assert.Equal("3", failed.AssertResult.ValueExpected);
      Assert.Equal("2", failed.AssertResult.ValueActual);
    }

    [Fact]
    public void RunsOnlyTheMethodNamed()
    {
      var listener = new Listener();
      new Executor().Execute(Data(listener, new MethodTestFilter("Samples.Calculator.Adds")));

      Assert.Empty(listener.Errors);
      Assert.Equal(1, listener.Filtered);
      Assert.Equal(new[] { "Adds" }, listener.Results.Keys.ToArray());
    }

    [Fact]
    public void RunsOnlyTheTestsOfTheCategory()
    {
      var listener = new Listener();
      new Executor().Execute(Data(listener, new CategoryTestFilter(new[] { "Slow" })));

      Assert.Empty(listener.Errors);
      Assert.Equal(4, listener.Collected.Count);
      Assert.Equal(new[] { "Prints" }, listener.Results.Keys.ToArray());
    }
  }
}
