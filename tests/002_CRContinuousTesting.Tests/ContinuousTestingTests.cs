using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CR_ContinuousTesting;
using CR_ContinuousTesting.CodeCoverage;
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Core.Events;
using CR_ContinuousTesting.Options;
using CR_ContinuousTesting.Profiling;
using CR_ContinuousTesting.Profiling.Procession;
using Xunit;

namespace CR_ContinuousTesting.Tests
{
	public class ContinuousTestingTests
	{
		const string Assembly = "Calc";
		const string File = @"C:\Calc\Calculator.cs";

		// What discovery finds in the project's assembly: two tests and the two methods they call.
		static List<IMethodInfo> Discovered()
		{
			return new List<IMethodInfo>
			{
				Method(0x06000001, "Adds", "CalculatorTests", 100, 5),
				Method(0x06000002, "Subtracts", "CalculatorTests", 200, 10),
				Method(0x06000003, "Add", "Calculator", 300, 20),
				Method(0x06000004, "Subtract", "Calculator", 400, 30),
			};
		}
		static MethodInfo Method(int token, string name, string type, int firstPoint, int line)
		{
			SequencePoint[] points = { new SequencePoint(firstPoint, 0, line, 9, line, 30), new SequencePoint(firstPoint + 1, 6, line + 1, 9, line + 1, 20) };
			return new MethodInfo(token, name, type, new string[0], "Calc", Assembly, File, new string[0], points, null);
		}

		class Searcher : IMethodInfoSearcher, IMethodInfoSearcherProvider
		{
			public IEnumerable<IMethodInfo> DiscoverMethods(string path) { return Discovered(); }
			public IMethodInfoSearcher CreateSearcher() { return this; }
		}

		// The coverage window's engine is left out of the build (its window and views are in no file): the service
		// asks it only to stop hinting at the window once results come.
		class WindowEngine : ICodeCoverageWindowEngine
		{
			public int HintsDropped;
			public IContinuousTestingService CTService { get { return null; } }
			public INavigationService NavigationService { get { return null; } }
			public IProfilingEngine ProfilingEngine { get { return null; } }
			public ICodeRushInterop Interop { get { return null; } }
			public ContinuousTestingOptions Options { get { return null; } }
			public void Start(IContinuousTestingService ctService, IProfilingEngine profilingEngine, ICodeRushInterop interop, INavigationService navigationService) { }
			public void Stop() { }
			public void ShowCodeCoverageWindow() { }
			public void ShouldNotShowWindowHint() { HintsDropped++; }
			public void LocateActive() { }
		}

		static MaskedFunctionID Enter(int id) { return new MaskedFunctionID(DataMask.FunctionEnter, id); }
		static MaskedFunctionID Leave(int id) { return new MaskedFunctionID(DataMask.FunctionLeave, id); }
		static MaskedFunctionID Visit(int id) { return new MaskedFunctionID(DataMask.VisitedPoint, id); }

		[Fact]
		public void ARun_TellsWhichTestsTouchAChangedMethod()
		{
			var engine = new WindowEngine();
			var service = new ContinuousTestingService(engine, new Searcher());
			MethodInfoUpdateResult discovered = null;
			service.MethodsDiscovered += (s, e) => discovered = e.Result;
			service.DiscoverMethods(Assembly, @"C:\Calc\bin\Calc.dll");
			Assert.Equal(4, discovered.Added.Count);

			// The profiler numbers each method as its body is compiled (by metadata token).
			AssemblyInfo assembly = service.GetAssembly(Assembly);
			for (int i = 1; i <= 4; i++)
				assembly.SetMethodID(0x06000000 + i, i);
			IMethodInfo adds = service.GetMethodByID(1), subtracts = service.GetMethodByID(2);
			IMethodInfo add = service.GetMethodByID(3), subtract = service.GetMethodByID(4);

			// The run's data stream: each test enters the method it tests, whose points are visited; Subtract is
			// also reached by nothing but a helper call outside any test.
			var processor = new AsyncProcessor(new PointToTestsResultBuilder(service, new[] { adds.ProfilingKey, subtracts.ProfilingKey }));
			var received = new ManualResetEventSlim();
			processor.Processed += (s, e) => { service.AcceptResult(e.Result); received.Set(); };
			processor.Start();
			processor.Process(new[] { Enter(1), Visit(100), Enter(3), Visit(300), Visit(301), Leave(3), Leave(1) });
			processor.Process(new[] { Enter(2), Visit(200), Enter(4), Visit(400), Leave(4), Leave(2), Enter(4), Visit(401), Leave(4) });
			processor.Stop();
			Assert.True(received.Wait(TimeSpan.FromSeconds(10)));
			Assert.Equal(1, engine.HintsDropped);

			// Add changed: its points pick the test that runs it, and no other.
			Assert.Equal(new[] { adds }, add.CoverableSequences.SelectMany(p => service.GetCoverableTests(p.ID)).Distinct());
			Assert.Equal(new[] { subtracts }, subtract.CoverableSequences.SelectMany(p => service.GetCoverableTests(p.ID)).Distinct());
			// A point reached outside any test picks none.
			Assert.Empty(service.GetCoverableTests(401));

			// The solution closes: the methods go, and with them what the results pointed at.
			service.Clear();
			Assert.Empty(service.Methods);
			Assert.Empty(service.GetCoverableTests(300));
		}
	}
}
