using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CR_ContinuousTesting.CodeCoverage;
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Profiling;
using CR_ContinuousTesting.Profiling.Procession;
using CR_xUnitTesting;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.StructuralParser;
using Assert = Xunit.Assert;
using Xunit;

namespace CR_ContinuousTesting.Tests
{
	/// <summary>The code under continuous testing: its methods are read from this assembly and its symbols.</summary>
	public class Calculator
	{
		public int Add(int a, int b)
		{
			return a + b;
		}
		public int Subtract(int a, int b)
		{
			return a - b;
		}
	}

	/// <summary>The tests that continuous testing picks from and runs (the outer run sees them too).</summary>
	public class CalculatorTests
	{
		[Fact]
		public void Adds() { Assert.Equal(3, new Calculator().Add(1, 2)); }
		[Fact]
		public void Subtracts() { Assert.Equal(1, new Calculator().Subtract(3, 2)); }
	}

	public class ContinuousTestingTests
	{
		class Listener : IUnitTestExecuteListener
		{
			public readonly Dictionary<string, TestResult> Results = new Dictionary<string, TestResult>();
			public void ConsoleOutput(string text) { }
			public void ErrorOutput(string text) { }
			public void TestExecuteStarted(NativeTestMethod test, string project) { }
			public void TestExecuteFinished(NativeTestMethod test, TestResult result, string project) { Results[test.Name] = result; }
			public void SetCollectedTests(IEnumerable<NativeTestMethod> tests, int filteredCount, string providerName, string project) { }
			public void LogException(Exception ex) { throw ex; }
			public void WriteCollectingTests() { }
			public void WriteCollectingTestsFinished(int totalFound, int filtered) { }
			public void WriteLineToOutput(string text) { }
		}

		// Runs the tests through the xUnit.net runner (023), as the IDE's ProjectData would hand them to it.
		static Listener Run(IEnumerable<IMethodInfo> tests)
		{
			var listener = new Listener();
			var data = new ExecuteTestData();
			void Set(string name, object value) => typeof(ExecuteTestData).GetProperty(name).SetValue(data, value);
			Set("AssemblyLocation", typeof(Calculator).Assembly.Location);
			Set("Filters", tests.Select(t => (ITestFilter)new MethodTestFilter(t.NamespaceName + "." + t.TypeName + "." + t.Name)).ToArray());
			Set("Listener", listener);
			Set("ProviderName", "xUnit 2.1");
			Set("ProjectName", "Calculator");
			new Executor().Execute(data);
			return listener;
		}

		// The profiler's data stream reports a method by the ID it gave it when compiling it, a visit by the point's ID.
		static MaskedFunctionID Enter(IMethodInfo method) { return new MaskedFunctionID(DataMask.FunctionEnter, method.ID); }
		static MaskedFunctionID Leave(IMethodInfo method) { return new MaskedFunctionID(DataMask.FunctionLeave, method.ID); }
		static IEnumerable<MaskedFunctionID> Visits(IMethodInfo method)
		{
			return method.CoverableSequences.Select(p => new MaskedFunctionID(DataMask.VisitedPoint, p.ID));
		}

		[Fact]
		public void ThePlugInStartsContinuousTesting_ARunPicksTheTestsAChangedMethodTouches_AndTheRunnerRunsThem()
		{
			// The core as the host starts it, then the plug-in as the loader loads it.
			CodeRush.SetupServiceManager(new ServiceManager());
			CodeRush.AddState(CodeRushState.Initialized, CodeRushStateCause.Host);
			var plugIn = new ContinuousTestingPlugIn();
			plugIn.InitializePlugIn();
			CodeCoverageWindowEngine engine = CodeCoverageWindowEngine.Instance;
			Assert.NotNull(engine);
			IContinuousTestingService service = engine.CTService;

			// The solution holds this test project, whose build put out this assembly.
			string assemblyName = typeof(Calculator).Assembly.GetName().Name;
			ProjectElement project = new ProjectElement(assemblyName, "/src/" + assemblyName + ".csproj");
			CodeRush.Source.ActiveSolution.AddProject(project);
			AssemblySearcher.Cache[project.Name] = typeof(Calculator).Assembly.Location;

			// A run with coverage starts a session: it reads the methods of each project's assembly from its symbols.
			int sessionEvents = 0;
			engine.ProfilingEngine.StartSessionBegin += (s, e) => sessionEvents++;
			engine.ProfilingEngine.StartSessionEnd += (s, e) => sessionEvents++;
			engine.ProfilingEngine.StartSession();
			Assert.Equal(2, sessionEvents);
			IMethodInfo Find(string type, string name) => service.Methods.Single(m => m.TypeName == type && m.Name == name);
			IMethodInfo add = Find("Calculator", "Add"), subtract = Find("Calculator", "Subtract");
			IMethodInfo adds = Find("CalculatorTests", "Adds"), subtracts = Find("CalculatorTests", "Subtracts");
			Assert.EndsWith("ContinuousTestingTests.cs", add.FilePath);
			Assert.True(add.CoverableSequences.Count() >= 2);

			// The profiler numbers each method as its body is compiled, by metadata token.
			AssemblyInfo assembly = service.GetAssembly(assemblyName);
			int id = 1;
			foreach (IMethodInfo method in new[] { add, subtract, adds, subtracts })
				assembly.SetMethodID(method.Token, id++);

			// The window hints at how to get coverage until some comes.
			engine.Options.ShowWindowHint = true;

			// The run's data stream: each test enters the method it tests; Subtract is reached once more by a call
			// outside any test.
			var processor = new AsyncProcessor(new PointToTestsResultBuilder(service, new[] { adds.ProfilingKey, subtracts.ProfilingKey }));
			var received = new ManualResetEventSlim();
			processor.Processed += (s, e) => { service.AcceptResult(e.Result); received.Set(); };
			processor.Start();
			processor.Process(new[] { Enter(adds) }.Concat(Visits(adds)).Concat(new[] { Enter(add) }).Concat(Visits(add)).Concat(new[] { Leave(add), Leave(adds) }).ToArray());
			processor.Process(new[] { Enter(subtracts), Enter(subtract) }.Concat(Visits(subtract)).Concat(new[] { Leave(subtract), Leave(subtracts) }).ToArray());
			processor.Process(new[] { Enter(subtract) }.Concat(Visits(subtract)).Concat(new[] { Leave(subtract) }).ToArray());
			processor.Stop();
			Assert.True(received.Wait(TimeSpan.FromSeconds(10)));
			// Coverage came: the window stops hinting at how to get it.
			Assert.False(engine.Options.ShowWindowHint);

			// Add changed: its points pick the test that runs it, and no other; the runner runs that one.
			IMethodInfo[] picked = add.CoverableSequences.SelectMany(p => service.GetCoverableTests(p.ID)).Distinct().ToArray();
			Assert.Equal(new[] { adds }, picked);
			Listener run = Run(picked);
			Assert.Equal(new[] { "Adds" }, run.Results.Keys.ToArray());
			Assert.Equal(TestStatus.Passed, run.Results["Adds"].Status);
			Assert.Equal(new[] { subtracts }, subtract.CoverableSequences.SelectMany(p => service.GetCoverableTests(p.ID)).Distinct());

			// The plug-in unloads: the methods go, and with them what the results pointed at.
			plugIn.FinalizePlugIn();
			Assert.Null(CodeCoverageWindowEngine.Instance);
			Assert.Empty(service.Methods);
			Assert.Empty(service.GetCoverableTests(add.CoverableSequences.First().ID));
			CodeRush.RemoveState(CodeRushState.Initialized, CodeRushStateCause.Host);
		}
	}
}
