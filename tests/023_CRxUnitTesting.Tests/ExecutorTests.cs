using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core.Testing;
using Xunit;

namespace CR_xUnitTesting.Tests
{
  /// <summary>The tests the runner under test collects and runs (the outer run sees them too).</summary>
  public class SampleTests
  {
    [Fact]
    public void Passes() { Assert.Equal(2, 1 + 1); }

    [Fact(Skip = "not ready")]
    public void NotReady() { }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void Rows(int value) { Assert.True(value > 0); }
  }

  public class ExecutorTests
  {
    class Listener : IUnitTestExecuteListener
    {
      public readonly List<NativeTestMethod> Collected = new List<NativeTestMethod>();
      public readonly Dictionary<string, TestResult> Results = new Dictionary<string, TestResult>();
      public readonly List<Exception> Errors = new List<Exception>();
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
      public void LogException(Exception ex) { Errors.Add(ex); }
      public void WriteCollectingTests() { }
      public void WriteCollectingTestsFinished(int totalFound, int filtered) { }
      public void WriteLineToOutput(string text) { }
    }

    // The IDE's ProjectData fills these; its setters are internal to the core.
    static ExecuteTestData Data(Listener listener, params ITestFilter[] filters)
    {
      var data = new ExecuteTestData();
      void Set(string name, object value) => typeof(ExecuteTestData).GetProperty(name).SetValue(data, value);
      Set("AssemblyLocation", typeof(SampleTests).Assembly.Location);
      Set("Filters", filters);
      Set("Listener", listener);
      Set("ProviderName", "xUnit 2.1");
      Set("ProjectName", "Sample");
      return data;
    }

    [Fact]
    public void RunsTheTestsOfTheFilteredType()
    {
      var listener = new Listener();
      new Executor().Execute(Data(listener, new TypeTestFilter(typeof(SampleTests).FullName)));

      Assert.Empty(listener.Errors);
      Assert.Equal(3, listener.Filtered);
      Assert.Equal(TestStatus.Passed, listener.Results["Passes"].Status);
      Assert.Equal(TestStatus.Skipped, listener.Results["NotReady"].Status);
      // A theory's rows are one method: its result holds a child per row.
      Assert.Equal(TestStatus.Passed, listener.Results["Rows"].Status);
      Assert.Equal(2, listener.Results["Rows"].Children.Length);
      Assert.DoesNotContain(listener.Results.Keys, name => name == nameof(RunsTheTestsOfTheFilteredType));
    }

    [Fact]
    public void RunsOnlyTheMethodNamed()
    {
      var listener = new Listener();
      new Executor().Execute(Data(listener, new MethodTestFilter(typeof(SampleTests).FullName + ".Passes")));

      Assert.Equal(1, listener.Filtered);
      Assert.Equal(new[] { "Passes" }, listener.Results.Keys.ToArray());
    }
  }
}
