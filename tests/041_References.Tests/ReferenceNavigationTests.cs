using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.LinkedIdentifiers;
using DevExpress.CodeAnalysis.References;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.Markers;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.References.Actions;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.References.Tests {
	public class ReferenceNavigationTests {
		static ReferenceNavigationTests() {
			System.AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				if (new System.Reflection.AssemblyName(args.Name).Name != "PresentationCore")
					return null;
				string path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn", "PresentationCore.dll");
				return System.IO.File.Exists(path) ? System.Reflection.Assembly.LoadFrom(path) : null;
			};
		}

		const string App = "class Program\r\n{\r\n    int Count;\r\n    void Main()\r\n    {\r\n        Count = 2;\r\n        System.Console.WriteLine(Count);\r\n    }\r\n}\r\n";

		// Next Reference starts the references' navigation fields; the plug-in's Commit leaves the caret at the reference,
		// its Cancel takes it back to where the navigation started; either ends the navigation.
		[Theory]
		[InlineData("CommitReferencesNav")]
		[InlineData("CancelReferencesNav")]
		public void NextReferenceStartsTheNavigationWhichCommitKeepsAndCancelTakesBack(string name) {
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject("Demo", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location));
			project = project.AddDocument("App.cs", SourceText.From(App), filePath: "App.cs").Project;
			Assert.True(workspace.TryApplyChanges(project.Solution));
			Document document = workspace.CurrentSolution.Projects.Single().Documents.Single();
			int start = App.IndexOf("Count = 2") + 2, second = App.IndexOf("Count)");

			int position = start;
			var view = new Mock<ITextView> { DefaultValue = DefaultValue.Mock };
			view.Setup(v => v.Caret.CaretPosition).Returns(() => position);
			view.Setup(v => v.Caret.MoveTo(It.IsAny<int>())).Callback<int>(p => position = p);
			view.Setup(v => v.IsFocused).Returns(true);
			var textDocument = new Mock<ITextDocument>();
			textDocument.Setup(d => d.FilePath).Returns("App.cs");
			textDocument.Setup(d => d.GetAllViews()).Returns(new[] { view.Object });
			textDocument.As<ICodeAnalysisDocumentProvider>().Setup(p => p.GetDocument()).Returns(document);
			var context = new Mock<IActiveContextServices>();
			context.Setup(c => c.GetActiveDocument()).Returns(document);
			context.Setup(c => c.GetActiveTextDocument()).Returns(textDocument.Object);
			context.Setup(c => c.GetActiveTextView()).Returns(view.Object);

			var container = new CompositionContainer(new TypeCatalog(typeof(NextReferenceAction), typeof(NextReferenceEngine), typeof(ReferencesServices),
				typeof(LinkedIdentifierServices), typeof(LinksSharedContext), typeof(NextReferencePlugIn)));
			container.ComposeExportedValue(context.Object);
			container.ComposeExportedValue(Mock.Of<ISolutionServices>(s => s.ActiveSolution == workspace.CurrentSolution));
			container.ComposeExportedValue(Mock.Of<ITextDocumentServices>(s => s.Open("App.cs") == textDocument.Object));
			container.ComposeExportedValue(Mock.Of<ITextViewServices>());
			container.ComposeExportedValue(Mock.Of<ICompletionServices>());
			container.ComposeExportedValue(Mock.Of<IMarkerServices>());
			NextReferencePlugIn plugIn = container.GetExportedValues<IStartable>().OfType<NextReferencePlugIn>().Single();
			var links = container.GetExportedValue<ILinkedIdentifierServices>();
			IAction Action(string field) => (IAction)typeof(NextReferencePlugIn).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(plugIn);
			IAction commit = Action("actCommitReferencesNav"), cancel = Action("actCancelReferencesNav");
			Assert.False(commit.GetAvailability(""));

			var info = new ActionExecuteInfo();
			container.GetExportedValues<IAction>().Single(a => a.ActionName == "NextReference").DoExecute(info);
			Assert.True(info.Handled);
			Assert.Equal(second, position);
			Assert.Equal(3, links.GetLinksInFile("App.cs").Count(l => l.IsNavField));
			Assert.True(commit.GetAvailability("") && cancel.GetAvailability(""));

			int stopped = 0;
			links.NavFieldsStopped += (s, e) => stopped++;
			(name == commit.ActionName ? commit : cancel).DoExecute(new ActionExecuteInfo());
			Assert.Equal(name == commit.ActionName ? second : start, position);
			Assert.Empty(links.GetLinksInFile("App.cs"));
			Assert.Equal(1, stopped);
			Assert.False(commit.GetAvailability("") || cancel.GetAvailability(""));
		}
	}
}
