using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.TestRunner.Core;
using DevExpress.CodeRush.TestRunner.Data;
using DevExpress.CodeRush.TestRunner.UI.Helpers;
using DevExpress.CodeRush.VisualStudio.Services;
using DevExpress.CodeRush.VSTestRunner;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace DevExpress.CodeRush.VSTestRunner.Tests {
	public class TestRunnerTests {
		const string CalculatorTests = @"using NUnit.Framework;
namespace Shop.Tests {
	[TestFixture]
	public class CalculatorTests {
		[Test] public void Adds() { }
		[TestCase(1)] public void Subtracts(int value) { }
		public void Helper() { }
		public class Nested { [Xunit.Fact] public void Works() { } }
	}
}";

		static bool WaitFor(Func<bool> condition) {
			for (int i = 0; i < 600 && !condition(); i++)
				Thread.Sleep(50);
			return condition();
		}

		static string[] Names(ITestRunnerService service) {
			return service.Tests.Select(test => test.GetDisplayFullName()).OrderBy(name => name, StringComparer.Ordinal).ToArray();
		}

		[Fact]
		public void FindsTheTestsOfTheOpenProjectAndFollowsItsEdits() {
			var workspace = new AdhocWorkspace();
			ProjectInfo projectInfo = ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(), "Shop.Tests", "Shop.Tests", LanguageNames.CSharp);
			Project project = workspace.AddProject(projectInfo);
			Document tests = workspace.AddDocument(DocumentInfo.Create(DocumentId.CreateNewId(project.Id), "CalculatorTests.cs",
				loader: TextLoader.From(TextAndVersion.Create(SourceText.From(CalculatorTests), VersionStamp.Create())), filePath: "/src/CalculatorTests.cs"));
			workspace.AddDocument(project.Id, "Calculator.cs", SourceText.From("namespace Shop { class Calculator { public int Add(int a, int b) => a + b; } }"));
			var workspaceServices = new WorkspaceServices();
			workspaceServices.Start(workspace);
			var service = new TestRunnerService { WorkspaceServices = workspaceServices };
			service.Start();
			try {
				Assert.True(WaitFor(() => service.Tests.Count == 3));
				Assert.Equal(new[] { "Shop.Tests.CalculatorTests.Adds", "Shop.Tests.CalculatorTests.Nested.Works", "Shop.Tests.CalculatorTests.Subtracts" }, Names(service));
				TestInfo adds = service.Tests.Single(test => test.Name == "Adds");
				Assert.Equal("Shop.Tests", adds.AssemblyName);
				Assert.Equal("/src/CalculatorTests.cs", adds.FilePath);
				adds.State = TestInfoState.Failed;

				// An edit is taken up once the workspace has been quiet for a moment: the test found again keeps its state.
				string edited = CalculatorTests.Replace("[TestCase(1)] public void Subtracts", "[Test] public void Multiplies() { }\n\t\tpublic void Subtracts");
				Assert.True(workspace.TryApplyChanges(workspace.CurrentSolution.WithDocumentText(tests.Id, SourceText.From(edited))));
				Assert.True(WaitFor(() => Names(service).Contains("Shop.Tests.CalculatorTests.Multiplies")));
				Assert.Equal(new[] { "Shop.Tests.CalculatorTests.Adds", "Shop.Tests.CalculatorTests.Multiplies", "Shop.Tests.CalculatorTests.Nested.Works" }, Names(service));
				Assert.Same(adds, service.Tests.Single(test => test.Name == "Adds"));
				Assert.Equal(TestInfoState.Failed, adds.State);
				Assert.Equal(edited.IndexOf("Adds"), adds.GetSpan(workspace).Start);
			}
			finally {
				service.Stop();
				workspaceServices.Stop();
			}
		}

		class OutputPane : IOutputEngine {
			public readonly List<string> Lines = new List<string>();
			public void Clear(string paneName) => Lines.Clear();
			public void Activate(string paneName, bool focus) { }
			public void WriteLine(string paneName, string text) => Lines.Add(text);
			public void WriteFileItem(string paneName, string text, string filename, int line, string description) => Lines.Add(text);
		}

		[Fact]
		public void WritesAFailedTestWithItsAssertionAndLeavesOutExcludedOnes() {
			var pane = new OutputPane();
			var output = new TestRunnerOutputEngine { OutputEngine = pane };
			var failed = new MemberTestInfo("Shop.Tests", "/src/CalculatorTests.cs", "Shop.Tests.CalculatorTests", "Adds", new TextSpan(0, 4)) { State = TestInfoState.Failed };
			failed.Result.AssertResult = new AssertResult { ValueExpected = "3", ValueActual = "4", Message = "Sum" };
			failed.Result.StackTrace = "at CalculatorTests.Adds()\r\n\r\nat Runner.Run()";
			output.WriteTestResult(failed);
			Assert.Equal(new[] { "Failed: Shop.Tests.CalculatorTests.Adds", "  Expected: 3", "   But was: 4", "  Sum", "", "  at CalculatorTests.Adds()", "  at Runner.Run()" }, pane.Lines);

			pane.Lines.Clear();
			var excluded = new MemberTestInfo("Shop.Tests", "/src/CalculatorTests.cs", "Shop.Tests.CalculatorTests", "Slow", new TextSpan(0, 4)) { State = TestInfoState.Ignored };
			excluded.Result.IgnoreReason = "Category containing the test was excluded.";
			output.WriteTestResult(excluded);
			Assert.Empty(pane.Lines);
		}

		[Fact]
		public void WritesEachFrameOfATraceWithBareLineFeedsOnALineOfItsOwn() {
			var pane = new OutputPane();
			var output = new TestRunnerOutputEngine { OutputEngine = pane };
			var failed = new MemberTestInfo("Shop.Tests", "/src/CalculatorTests.cs", "Shop.Tests.CalculatorTests", "Adds", new TextSpan(0, 4)) { State = TestInfoState.Failed };
			failed.Result.StackTrace = "at CalculatorTests.Adds()\nat Runner.Run()";
			output.WriteTestResult(failed);
			Assert.Equal(new[] { "Failed: Shop.Tests.CalculatorTests.Adds", "", "  at CalculatorTests.Adds()", "  at Runner.Run()" }, pane.Lines);
		}
	}
}
