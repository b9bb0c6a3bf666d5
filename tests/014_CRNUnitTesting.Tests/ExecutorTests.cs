using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core.Testing;
using Xunit;
using NUnitFramework = NUnit.Framework;

/// <summary>A fixture outside any namespace, which a namespace filter passes over.</summary>
[NUnitFramework.TestFixture]
public class GlobalFixture
{
  [NUnitFramework.Test]
  public void InNoNamespace() { }
}

namespace CR_NUnitTesting.TestsOther
{
  /// <summary>A fixture in a namespace that the tests' namespace is a textual prefix of.</summary>
  [NUnitFramework.TestFixture]
  public class SiblingFixture
  {
    [NUnitFramework.Test]
    public void InSibling() { }
  }
}

namespace CR_NUnitTesting.Tests
{
  /// <summary>The NUnit fixture the runner under test collects and runs (xunit does not see it).</summary>
  [NUnitFramework.TestFixture]
  public class SampleFixture
  {
    [NUnitFramework.Test]
    public void Passes() { NUnitFramework.Assert.AreEqual(2, 1 + 1); }

    [NUnitFramework.Test]
    public void Fails() { NUnitFramework.Assert.AreEqual(3, 1 + 1); }

    [NUnitFramework.Test, NUnitFramework.Ignore("not ready")]
    public void NotReady() { }
  }

  public class ExecutorTests
  {
    class Listener : IUnitTestExecuteListener
    {
      public readonly Dictionary<string, TestResult> Results = new Dictionary<string, TestResult>();
      public readonly List<NativeTestMethod> Collected = new List<NativeTestMethod>();
      public int Filtered;
      public void ConsoleOutput(string text) { }
      public void ErrorOutput(string text) { }
      public void TestExecuteStarted(NativeTestMethod test, string project) { }
      public void TestExecuteFinished(NativeTestMethod test, TestResult result, string project) { Results[test.Name] = result; }
      public void SetCollectedTests(IEnumerable<NativeTestMethod> tests, int filteredCount, string providerName, string project)
      {
        Collected.AddRange(tests);
        Filtered = filteredCount;
      }
      public void LogException(Exception ex) { throw ex; }
      public void WriteCollectingTests() { }
      public void WriteCollectingTestsFinished(int totalFound, int filtered) { }
      public void WriteLineToOutput(string text) { }
    }

    // The IDE's ProjectData fills these; its setters are internal to the core.
    static ExecuteTestData Data(Listener listener, params ITestFilter[] filters)
    {
      var data = new ExecuteTestData();
      void Set(string name, object value) => typeof(ExecuteTestData).GetProperty(name).SetValue(data, value);
      Set("AssemblyLocation", typeof(SampleFixture).Assembly.Location);
      Set("Filters", filters);
      Set("Listener", listener);
      Set("ProviderName", "NUnit 3.0");
      Set("ProjectName", "Sample");
      return data;
    }

    [Fact]
    public void RunsTheTestsOfTheFilteredFixture()
    {
      var listener = new Listener();
      new Executor().Execute(Data(listener, new TypeTestFilter(typeof(SampleFixture).FullName)));

      Assert.Equal(3, listener.Filtered);
      Assert.Equal(TestStatus.Passed, listener.Results["Passes"].Status);
      Assert.Equal(TestStatus.Skipped, listener.Results["NotReady"].Status);
      var failed = listener.Results["Fails"];
      Assert.Equal(TestStatus.Failed, failed.Status);
      Assert.Contains("Expected: 3", failed.Message);
    }

    [Fact]
    public void RunsTheTestsOfTheNamespaceAlone()
    {
      var listener = new Listener();
      new Executor().Execute(Data(listener, new NamespaceTestFilter(typeof(SampleFixture).Namespace)));

      Assert.Equal(TestStatus.Passed, listener.Results["Passes"].Status);
      Assert.DoesNotContain("InSibling", listener.Results.Keys);
      Assert.DoesNotContain("InNoNamespace", listener.Results.Keys);
    }

    [Fact]
    public void RunsOnlyTheMethodNamed()
    {
      var listener = new Listener();
      new Executor().Execute(Data(listener, new MethodTestFilter(typeof(SampleFixture).FullName + ".Passes")));

      Assert.Equal(1, listener.Filtered);
      Assert.Equal(new[] { "Passes" }, listener.Results.Keys.ToArray());
    }
  }
}
