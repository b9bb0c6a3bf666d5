using System;
using System.Linq;
using System.Threading;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CrossLanguage.Refactorings.DecomposeParameter;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Refactorings.Actions;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Intellisense.SmartTag.Controls;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace DevExpress.CodeRush.Intellisense.Tests {
	public class SmartTagSessionTests {
		/// <summary>Mono has no WPF: the image type that the smart-tag actions name comes from its stand-in.</summary>
		static SmartTagSessionTests() {
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				if (new System.Reflection.AssemblyName(args.Name).Name != "PresentationCore")
					return null;
				string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn", "PresentationCore.dll");
				return System.IO.File.Exists(path) ? System.Reflection.Assembly.LoadFrom(path) : null;
			};
		}

		[Fact]
		public void ASmartTagSessionListsTheRefactoringsAvailableAtTheCaretAndRunsTheChosenOne() {
			var workspace = new AdhocWorkspace();
			var project = workspace.AddProject("App", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location))
				.WithCompilationOptions(new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
			string text = "class Point\n{\n    public int X { get; set; }\n    public int Y { get; set; }\n}\nclass Calc\n{\n    int Sum(Point p)\n    {\n        return p.X + p.Y;\n    }\n}\n";
			var document = project.AddDocument("Calc.cs", SourceText.From(text), filePath: "/src/Calc.cs");
			Assert.True(workspace.TryApplyChanges(document.Project.Solution));
			var context = RefactoringContext.Setup(workspace.CurrentSolution.GetDocument(document.Id), new TextSpan(text.IndexOf("p)"), 0));
			RefactoringAction[] available = new RefactoringAction[] { new DecomposeParameterRefactoring() }.Where(a => a.IsAvailable(context).Result).ToArray();

			var session = new DefaultSmartTagSession(new ActionsProvider(available, context), null, null);
			int recalculated = 0;
			session.Recalculated += (sender, e) => Interlocked.Increment(ref recalculated);
			session.Start();
			SpinWait.SpinUntil(() => Volatile.Read(ref recalculated) > 0, TimeSpan.FromSeconds(10));
			Assert.False(session.CollectingItems);

			Assert.Equal(1, recalculated);
			ISuggestedAction action = Assert.Single(session.SuggestedActions);
			Assert.Equal(available[0].Name, action.DisplayText);
			action.Invoke().Wait();
			Assert.Contains("int Sum(int x, int y)", workspace.CurrentSolution.GetDocument(document.Id).GetTextAsync().Result.ToString());

			session.Dismiss();
			Assert.True(session.IsDismissed);
		}
	}
}
