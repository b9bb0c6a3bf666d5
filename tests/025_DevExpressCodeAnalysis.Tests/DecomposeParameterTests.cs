using System.Linq;
using DevExpress.CodeAnalysis.CrossLanguage.Refactorings.DecomposeParameter;
using DevExpress.CodeAnalysis.Refactorings;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace DevExpress.CodeAnalysis.Tests {
	public class DecomposeParameterTests {
		[Fact]
		public void ReplacesParameterWithTheMembersTheMethodReads() {
			var workspace = new AdhocWorkspace();
			var project = workspace.AddProject("App", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location))
				.WithCompilationOptions(new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
			string text = "class Point\n{\n    public int X { get; set; }\n    public int Y { get; set; }\n}\nclass Calc\n{\n    int Sum(Point p)\n    {\n        return p.X + p.Y;\n    }\n    int Use(Point q)\n    {\n        return Sum(q);\n    }\n}\n";
			var document = project.AddDocument("Calc.cs", SourceText.From(text), filePath: "/src/Calc.cs");
			Assert.True(workspace.TryApplyChanges(document.Project.Solution));

			var context = RefactoringContext.Setup(workspace.CurrentSolution.GetDocument(document.Id), new TextSpan(text.IndexOf("p)"), 0));
			var refactoring = new DecomposeParameterRefactoring();
			Assert.True(refactoring.IsAvailable(context).Result);
			Assert.True(CodeActionHandler.Apply(refactoring.Apply(context).Result, refactoring.Name));

			var solution = workspace.CurrentSolution;
			string result = solution.GetDocument(document.Id).GetTextAsync().Result.ToString().Replace("\r\n", "\n");
			Assert.Contains("int Sum(int x, int y)", result);
			Assert.Contains("return x + y;", result);
			Assert.Contains("return Sum(q.X, q.Y);", result);
			Assert.Empty(solution.Projects.Single().GetCompilationAsync().Result.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error));
		}

		[Fact]
		public void KeepsATypeNameThatHoldsAKeyword() {
			var workspace = new AdhocWorkspace();
			var project = workspace.AddProject("App", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location))
				.WithCompilationOptions(new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
			string text = "class Note\n{\n    public System.Text.StringBuilder Text { get; set; }\n}\nclass Log\n{\n    void Write(Note n)\n    {\n        n.Text.Append(1);\n    }\n}\n";
			var document = project.AddDocument("Log.cs", SourceText.From(text), filePath: "/src/Log.cs");
			Assert.True(workspace.TryApplyChanges(document.Project.Solution));

			var context = RefactoringContext.Setup(workspace.CurrentSolution.GetDocument(document.Id), new TextSpan(text.IndexOf("n)"), 0));
			var refactoring = new DecomposeParameterRefactoring();
			Assert.True(refactoring.IsAvailable(context).Result);
			Assert.True(CodeActionHandler.Apply(refactoring.Apply(context).Result, refactoring.Name));

			var solution = workspace.CurrentSolution;
			Assert.Contains("StringBuilder text)", solution.GetDocument(document.Id).GetTextAsync().Result.ToString());
			Assert.Empty(solution.Projects.Single().GetCompilationAsync().Result.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error));
		}

		[Fact]
		public void ReplacesParameterInVisualBasicCallsThatOmitAnArgument() {
			var workspace = new AdhocWorkspace();
			var project = workspace.AddProject("App", LanguageNames.VisualBasic)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location))
				.WithCompilationOptions(new Microsoft.CodeAnalysis.VisualBasic.VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
			string text = "Class Point\n    Public Property X As Integer\n    Public Property Y As Integer\nEnd Class\nClass Calc\n    Function Sum(p As Point, Optional k As Integer = 0, Optional m As Integer = 0) As Integer\n        Return p.X + p.Y + k + m\n    End Function\n    Function Use(q As Point) As Integer\n        Return Sum(q, , 2)\n    End Function\nEnd Class\n";
			var document = project.AddDocument("Calc.vb", SourceText.From(text), filePath: "/src/Calc.vb");
			Assert.True(workspace.TryApplyChanges(document.Project.Solution));

			var context = RefactoringContext.Setup(workspace.CurrentSolution.GetDocument(document.Id), new TextSpan(text.IndexOf("p As"), 0));
			var refactoring = new DecomposeParameterRefactoring();
			Assert.True(refactoring.IsAvailable(context).Result);
			Assert.True(CodeActionHandler.Apply(refactoring.Apply(context).Result, refactoring.Name));

			var solution = workspace.CurrentSolution;
			string result = solution.GetDocument(document.Id).GetTextAsync().Result.ToString().Replace("\r\n", "\n");
			Assert.Contains("Return Sum(q.X, q.Y, , 2)", result);
			Assert.Empty(solution.Projects.Single().GetCompilationAsync().Result.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error));
		}
	}
}
