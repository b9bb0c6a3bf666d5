using System;
using System.Linq;
using System.Threading;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.CodeIssues.Core;
using DevExpress.CodeRush.CodeIssues.UI.ViewModels;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace DevExpress.CodeRush.VSCodeIssues.Tests {
	public class CodeIssuesTests {
		static bool WaitFor(Func<bool> condition) {
			for (int i = 0; i < 600 && !condition(); i++)
				Thread.Sleep(50);
			return condition();
		}

		[Fact]
		public void TheWindowListsTheIssuesOfTheSolutionAndFollowsTheirEdits() {
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject("Shop", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location));
			Assert.True(workspace.TryApplyChanges(project.Solution));
			Document order = workspace.AddDocument(project.Id, "Order.cs", SourceText.From("class Order {\n\tvoid M() {\n\t\tint unused;\n\t\tMissing m = null;\n\t}\n}"));
			workspace.AddDocument(project.Id, "Customer.cs", SourceText.From("class Customer { }"));
			var workspaceServices = new WorkspaceServices();
			workspaceServices.Start(workspace);
			var engine = new CodeIssuesEngine { WorkspaceServices = workspaceServices };
			engine.Start();
			var model = new CodeIssuesViewModel();
			model.Start(engine);
			try {
				Assert.True(engine.CanAnalyzeActiveSolution());
				model.AnalyzeActiveSolution();
				Assert.True(WaitFor(() => model.Issues.Count == 2));
				Assert.Equal(new[] { "CS0168", "CS0246" }, model.Issues.Select(issue => issue.Id).OrderBy(id => id));
				Assert.Equal(2, model.Issues.Single(issue => issue.Id == "CS0168").LineSpan.Start.Line);
				Assert.Null(model.SelectPreviousLocation());
				Assert.Same(model.Issues[0], model.SelectNextLocation());
				Assert.Same(model.Issues[1], model.SelectNextLocation());
				Assert.False(model.CanSelectNextLocation());

				model.Filter = "Missing";
				Assert.Equal("CS0246", Assert.Single(model.Issues).Id);
				model.Filter = "";

				// An analyzed document that is edited is analyzed again.
				Assert.True(workspace.TryApplyChanges(workspace.CurrentSolution.WithDocumentText(order.Id, SourceText.From("class Order {\n\tvoid M() {\n\t\tint unused;\n\t}\n}"))));
				Assert.True(WaitFor(() => model.Issues.Count == 1));
				Assert.Equal("CS0168", model.Issues[0].Id);
			}
			finally {
				model.Stop();
				engine.Stop();
				workspaceServices.Stop();
			}
		}
	}
}
