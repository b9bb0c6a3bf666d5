using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.ContinuousTesting.Core;
using DevExpress.CodeRush.ContinuousTesting.UI.ViewModel;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace DevExpress.CodeRush.VSContinuousTesting.Tests {
	public class ContinuousTestingTests {
		const string Calculator = "/src/Calculator.cs";

		static IMethodInfo Method(string name, string file, int firstLine, int lastLine) {
			return new MethodInfo(name, file, new LinePositionSpan(new LinePosition(firstLine, 9), new LinePosition(lastLine, 10)));
		}

		static string[] Names(System.Collections.Generic.IEnumerable<IMethodInfo> methods) {
			return methods.Select(method => method.Name).ToArray();
		}

		static bool WaitFor(Func<bool> condition) {
			for (int i = 0; i < 600 && !condition(); i++)
				Thread.Sleep(50);
			return condition();
		}

		[Fact]
		public void TheCoverageWindowListsTheTestsThatReachTheChangedMethod_UntilTheSolutionCloses() {
			var workspace = new AdhocWorkspace();
			workspace.AddProject("Shop", LanguageNames.CSharp);
			var workspaceServices = new WorkspaceServices();
			workspaceServices.Start(workspace);
			var container = new CompositionContainer(new TypeCatalog(typeof(ContinuousTestingService), typeof(WorkspaceMonitor)));
			container.ComposeExportedValue<IWorkspaceServices>(workspaceServices);
			var engine = new ContinuousTestingEngine {
				ContinuousTestingService = container.GetExportedValue<IContinuousTestingService>(),
				WorkspaceMonitor = container.GetExportedValue<IWorkspaceMonitor>()
			};
			engine.Start();
			var model = new CodeCoverageViewModel();
			try {
				IContinuousTestingService service = engine.ContinuousTestingService;
				IMethodInfo add = Method("Shop.Calculator.Add", Calculator, 3, 5), subtract = Method("Shop.Calculator.Subtract", Calculator, 6, 8);
				IMethodInfo addsTest = Method("Shop.Tests.CalculatorTests.Adds", "/src/CalculatorTests.cs", 4, 6);
				IMethodInfo bothTest = Method("Shop.Tests.CalculatorTests.AddsAndSubtracts", "/src/CalculatorTests.cs", 7, 10);
				service.AcceptResult(new CoverageResult(addsTest, new[] { add }));
				service.AcceptResult(new CoverageResult(bothTest, new[] { Method("Shop.Calculator.Add", "/SRC/calculator.cs", 3, 5), subtract }));
				model.Initialize(engine);
				Assert.Equal(new[] { "Shop.Calculator.Add", "Shop.Calculator.Subtract", "Shop.Tests.CalculatorTests.Adds", "Shop.Tests.CalculatorTests.AddsAndSubtracts" }, Names(model.Methods));

				// The method changed at line 7 of the file is Subtract; the window, asked to locate it, clears the filter that hides it.
				IMethodInfo changed = service.GetMethodsInDocument("/SRC/Calculator.cs").Single(method => method.SequencesSpan.Start.Line <= 7 && method.SequencesSpan.End.Line >= 7);
				model.Filter = "Adds";
				Assert.Equal(new[] { "Shop.Tests.CalculatorTests.Adds", "Shop.Tests.CalculatorTests.AddsAndSubtracts" }, Names(model.Methods));
				model.LocateActive(changed);
				Assert.Equal("", model.Filter);
				Assert.Equal("Shop.Calculator.Subtract", model.SelectedMethod.Name);
				Assert.Equal(new[] { "Shop.Tests.CalculatorTests.AddsAndSubtracts" }, Names(model.CoveringTests));
				model.LocateActive(add);
				Assert.Equal(new[] { "Shop.Tests.CalculatorTests.Adds", "Shop.Tests.CalculatorTests.AddsAndSubtracts" }, Names(model.CoveringTests));

				// A test's new run replaces its last one: it no longer reaches Add.
				service.AcceptResult(new CoverageResult(bothTest, new[] { subtract }));
				Assert.Equal("Shop.Calculator.Add", model.SelectedMethod.Name);
				Assert.Equal(new[] { "Shop.Tests.CalculatorTests.Adds" }, Names(model.CoveringTests));

				// Project changes keep the coverage; closing the solution drops it.
				workspace.AddProject("Shop.Tests", LanguageNames.CSharp);
				Thread.Sleep(500);
				Assert.Equal(4, service.Methods.Count());
				workspace.ClearSolution();
				Assert.True(WaitFor(() => !service.Methods.Any()));
				Assert.Empty(model.Methods);
				Assert.Empty(service.GetCoveringTests(add));
			}
			finally {
				model.Close();
				engine.Stop();
				workspaceServices.Stop();
			}
		}
	}
}
