using System.Linq;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Refactorings.AddParameter;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace DevExpress.CodeAnalysis.Tests {
	public class AddParameterRefactoringTests {
		static (AdhocWorkspace, DocumentId) Workspace(string text) {
			var workspace = new AdhocWorkspace();
			var project = workspace.AddProject("App", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location))
				.WithCompilationOptions(new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
			var document = project.AddDocument("Calc.cs", SourceText.From(text), filePath: "/src/Calc.cs");
			Assert.True(workspace.TryApplyChanges(document.Project.Solution));
			return (workspace, document.Id);
		}

		[Fact]
		public void AddParameterAddsAnObjectParameterWhereTheCaretIsInTheDeclaration() {
			string text = "class Calc\n{\n    int Twice(int a)\n    {\n        return a * 2;\n    }\n    int Use()\n    {\n        return Twice(1);\n    }\n}\n";
			var (workspace, id) = Workspace(text);
			Assert.Contains("int Twice(int a, object name)", AddParameterAt(workspace, id, text, text.IndexOf("a)") + 1));
		}

		[Fact]
		public void AddParameterAddsAnArgumentWhereTheCaretIsInACall() {
			string text = "class Calc\n{\n    int Twice(int a)\n    {\n        return a * 2;\n    }\n    int Use()\n    {\n        return Twice(1);\n    }\n}\n";
			var (workspace, id) = Workspace(text);
			Assert.Contains("return Twice(1, null);", AddParameterAt(workspace, id, text, text.IndexOf("1)") + 1));
		}

		// The refactoring applies its change to the workspace on its own (then its text fields follow).
		static string AddParameterAt(AdhocWorkspace workspace, DocumentId id, string text, int caret) {
			var context = RefactoringContext.Setup(workspace.CurrentSolution.GetDocument(id), new TextSpan(caret, 0));
			var refactoring = new AddParameterRefactoring();
			Assert.True(refactoring.IsAvailable(context).Result);
			refactoring.Apply(context).Wait();
			string result = text;
			for(int i = 0; i < 100 && result == text; i++) {
				System.Threading.Thread.Sleep(50);
				result = workspace.CurrentSolution.GetDocument(id).GetTextAsync().Result.ToString();
			}
			return result;
		}
	}
}
