/*
 * Contracts and callbacks for running unit tests. ITestService serves the runner side with a
 * cached assembly lookup, solution data, run start and finish notices and external runner
 * arguments; IUnitTestExecuteListener takes console and error output, per-test start and finish
 * with results, and collected-test counts. IUnitTestServiceEngine is the front end: it runs or
 * debugs everything, one test, a collection, or all tests of a project, type, namespace or member,
 * and raises events as collection, execution and output progress.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core.Testing {
	/// <summary>
	/// Target framework kinds: before .NET 4, .NET 4, or Silverlight.
	/// </summary>
	public enum TargetFramework
	{
		LessThanNet4,
		Net4,
		Silverlight
	}

	public enum TargetPlatform
	{
		x86,
		x64
	}

	public interface ITestService {
		IDictionary<string, string> GetAssemblySearcherCache();
		TestServiceState ServiceState { get;}
		SolutionData GetTestsSolutionData();
		void LogException(string message, Exception ex);
		void OnExecuteStarted();
		void OnExecuteFinished();
		ExternalRunnerArgs GetRunnerArguments();
	}

	public interface IUnitTestExecuteListener {
		void ConsoleOutput(string text);
		void ErrorOutput(string text);
		void TestExecuteStarted(NativeTestMethod test, string project);
		void TestExecuteFinished(NativeTestMethod test, TestResult result, string project);
		/// <summary>
		/// Receives the collected tests together with the filtered count and the provider and
		/// project they belong to.
		/// </summary>
		void SetCollectedTests(IEnumerable<NativeTestMethod> tests, int filteredCount, string providerName, string project);
		void LogException(Exception ex);
		void WriteCollectingTests();
		void WriteCollectingTestsFinished(int totalFound, int filtered);
		void WriteLineToOutput(string text);
	}
	/// <summary>
	/// Same signature as IUnitTestNativeExecutor.Execute, so that method can be bound to this
	/// delegate.
	/// </summary>
	public delegate void ExecuteHandler(ExecuteTestData data);
	public interface IUnitTestNativeExecutor {
		void Execute(ExecuteTestData data);
	}
	public delegate void TestExecuteProgressChangedHandler(int percent);
	public delegate void SetupExternalProcessHandler(ExternalRunnerArgs args);

	public delegate void TestEmptyHandler();
	public delegate void TestHandler(TestMethod test);
	public delegate void TestRowHandler(TestMethod test, TestResult result);
	public delegate void TestChangedHandler(TestMethod test, TestStatus oldStatus);
	public delegate void TextOutputHandler(string text);
	public delegate void TestsHandler(IEnumerable<TestMethod> tests);

	/// <summary>
	/// Pending is zero, so it is the default state.
	/// </summary>
	public enum TestServiceState { Pending, TestsStarted, TestsSearching, Building, Loading }

	public interface IUnitTestServiceEngine {
		event TestEmptyHandler CollectingTestsStarted;
		event TestEmptyHandler CollectingTestsFinished;
		event TestEmptyHandler ExecuteTestsFinished;
		event TestEmptyHandler ExecuteTestsStarted;
		event TestEmptyHandler TestsCleared;
		event TestsHandler TestsAdded;
		event TestsHandler TestsRemoved;
		event TestsHandler TestsReset;
		event TestHandler TestUpdated;
		event TestsHandler TestsExecuted;
		event TextOutputHandler ConsoleTextOutput;
		event TextOutputHandler ErrorTextOutput;
		event TestExecuteProgressChangedHandler TestExecuteProgressChanged;
		/// <summary>
		/// Its handlers receive ExternalRunnerArgs, the same type GetRunnerArguments returns.
		/// </summary>
		event SetupExternalProcessHandler SetupExternalProcess;

		void Execute();
		void Execute(TestMethod method);
		void Execute(TestMethodCollection methods);
		void Execute(IProjectElement project);
		void Execute(ITypeElement type);
		void Execute(INamespaceElement @namespace);
		void Execute(IMemberElement method);

		void Debug();
		void Debug(TestMethod method);
		void Debug(TestMethodCollection methods);
		void Debug(IProjectElement project);
		void Debug(ITypeElement type);
		void Debug(INamespaceElement @namespace);
		void Debug(IMemberElement method);

		void AbortTestRun();

		TestMethodCollection Tests { get; }
		TestServiceState ServiceState { get; }
		ContextMenuItem CreateContextMenuItem();
		string GetConsoleOutput();
		string GetErrorOutput();

		IEnumerable<UnitTestProvider> GetProvidersForProject(IProjectElement project);

		IEnumerable<UnitTestProvider> Providers { get; }
	}
}
