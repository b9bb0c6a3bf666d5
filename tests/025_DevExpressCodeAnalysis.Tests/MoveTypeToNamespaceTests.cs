using System.Linq;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CrossLanguage.Refactorings.MoveTypeToNamespace;
using DevExpress.CodeAnalysis.Refactorings;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace DevExpress.CodeAnalysis.Tests {
	public class MoveTypeToNamespaceTests {
		static Document AddDocument(ref Project project, string name, string text) {
			var document = project.AddDocument(name, SourceText.From(text), filePath: "/src/" + name);
			project = document.Project;
			return document;
		}

		static Project CreateProject(AdhocWorkspace workspace) {
			return workspace.AddProject("App", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location))
				.WithCompilationOptions(new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
		}
		static string TextOf(Document document) => document.GetTextAsync().Result.ToString().Replace("\r\n", "\n");

		[Fact]
		public void MovesTypeIntoExistingNamespaceAndUpdatesItsUsers() {
			var workspace = new AdhocWorkspace();
			var project = CreateProject(workspace);
			string types = "namespace Old\n{\n    public class Mover { }\n    public class Stay { }\n}\nnamespace Target\n{\n    public class Other { }\n}\n";
			string users = "using Old;\n\nnamespace Client\n{\n    class User\n    {\n        Mover m = new Mover();\n        Stay s;\n    }\n}\n";
			var typesDocument = AddDocument(ref project, "Types.cs", types);
			var usersDocument = AddDocument(ref project, "Users.cs", users);
			Assert.True(workspace.TryApplyChanges(project.Solution));

			var context = RefactoringContext.Setup(workspace.CurrentSolution.GetDocument(typesDocument.Id), new TextSpan(types.IndexOf("Mover"), 0));
			var actions = MoveTypeToNamespaceRefactoring.GetActionsAsync(context).Result.ToList();
			Assert.Equal(new[] { "Client", "Target" }, actions.Select(a => a.Caption).OrderBy(c => c));

			var result = actions.Single(a => a.Caption == "Target").Apply(context).Result;
			Assert.True(CodeActionHandler.Apply(result, "Move Type to Namespace"));

			var solution = workspace.CurrentSolution;
			// Line ends as the formatter writes them on this system.
			Assert.Equal("namespace Old\n{\n    public class Stay { }\n}\nnamespace Target\n{\n    public class Other { }\n    public class Mover { }\n}\n",
				solution.GetDocument(typesDocument.Id).GetTextAsync().Result.ToString().Replace("\r\n", "\n"));
			Assert.Equal("using Old;\nusing Target;\n\nnamespace Client\n{\n    class User\n    {\n        Mover m = new Mover();\n        Stay s;\n    }\n}\n",
				solution.GetDocument(usersDocument.Id).GetTextAsync().Result.ToString().Replace("\r\n", "\n"));
			Assert.Empty(solution.Projects.Single().GetCompilationAsync().Result.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error));
		}
	
		[Fact]
		public void WrapsTypeOfNoNamespaceKeepingChangesInsideIt() {
			var workspace = new AdhocWorkspace();
			var project = CreateProject(workspace);
			string text = "class Node\n{\n    Node next;\n}\nnamespace Target\n{\n    class Other { Node first; }\n}\n";
			var document = AddDocument(ref project, "Node.cs", text);
			Assert.True(workspace.TryApplyChanges(project.Solution));

			var context = RefactoringContext.Setup(workspace.CurrentSolution.GetDocument(document.Id), new TextSpan(text.IndexOf("Node"), 0));
			var action = MoveTypeToNamespaceRefactoring.GetActionsAsync(context).Result.Single();
			Assert.Equal("Target", action.Caption);
			Assert.True(CodeActionHandler.Apply(action.Apply(context).Result, "Move Type to Namespace"));

			var solution = workspace.CurrentSolution;
			Assert.Equal("namespace Target\n{\n    class Node\n    {\n        Node next;\n    }\n}\n\nnamespace Target\n{\n    class Other { Node first; }\n}\n", TextOf(solution.GetDocument(document.Id)));
			Assert.Empty(solution.Projects.Single().GetCompilationAsync().Result.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error));
		}

		[Fact]
		public void ImportsTheOldNamespaceForATypeMovedInVisualBasic() {
			var workspace = new AdhocWorkspace();
			var project = workspace.AddProject("App", LanguageNames.VisualBasic)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location))
				.WithCompilationOptions(new Microsoft.CodeAnalysis.VisualBasic.VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
			string text = "Namespace Old\n    Public Class Mover\n        Dim s As Stay\n    End Class\n    Public Class Stay\n    End Class\nEnd Namespace\nNamespace Target\n    Public Class Other\n    End Class\nEnd Namespace\n";
			var document = AddDocument(ref project, "Types.vb", text);
			Assert.True(workspace.TryApplyChanges(project.Solution));

			var context = RefactoringContext.Setup(workspace.CurrentSolution.GetDocument(document.Id), new TextSpan(text.IndexOf("Mover"), 0));
			var action = MoveTypeToNamespaceRefactoring.GetActionsAsync(context).Result.Single(a => a.Caption == "Target");
			Assert.True(CodeActionHandler.Apply(action.Apply(context).Result, "Move Type to Namespace"));

			var solution = workspace.CurrentSolution;
			Assert.StartsWith("Imports Old\n", TextOf(solution.GetDocument(document.Id)));
			Assert.Empty(solution.Projects.Single().GetCompilationAsync().Result.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error));
		}
	}
}
