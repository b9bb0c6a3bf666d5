using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DevExpress.CodeAnalysis.Workspaces;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.Intellisense.Tests {
	public class CompletionRepositoryTests {
		[Fact]
		public void TheCompletionRepositoryKeepsTheSymbolsAtTheCaretUntilCleared() {
			string code = "class Dog {\n  public void Bark() { }\n  public static Dog Create() { return null; }\n}\nclass C {\n  void M(Dog dog, int count) {\n    dog.\n  }\n}";
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject("Completion", LanguageNames.CSharp).AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location));
			workspace.TryApplyChanges(project.Solution);
			Document document = workspace.AddDocument(project.Id, "C.cs", SourceText.From(code));
			int caret = code.IndexOf("dog.") + 4;
			var activeContext = new Mock<IActiveContextServices>();
			activeContext.Setup(x => x.GetActiveDocument()).Returns(document);
			activeContext.Setup(x => x.GetSelectionSpan()).Returns(() => new TextSpan(caret, 0));
			// The presenter's provider imports the repository beside the searcher: one part, as the engine composes it.
			var container = new CompositionContainer(new TypeCatalog(typeof(WorkspaceState), typeof(OverloadSearcher)));
			container.ComposeExportedValue(activeContext.Object);
			var repository = container.GetExportedValue<ICompletionRepository>();

			// At "dog.": the instance's members, no static one.
			Assert.Contains("Bark", repository.Completions.Select(s => s.Name));
			Assert.DoesNotContain("Create", repository.Completions.Select(s => s.Name));
			// Kept while the caret moves, until cleared: then the symbols in scope at the caret.
			caret = code.IndexOf("    dog.");
			Assert.DoesNotContain("count", repository.Completions.Select(s => s.Name));
			repository.Clear();
			Assert.Contains("count", repository.Completions.Select(s => s.Name));
			Assert.Same(container.GetExportedValue<IOverloadSearcher>(), repository);
		}
	}
}
