using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.ParameterSelector;
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Workspaces.Formatting;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using DevExpress.CodeRush.VisualizePlugins.ParameterSelector;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.VisualizePlugins.Tests {
	public class CSharpParameterLocationTests {
		/// <summary>
		/// The second C# signature reader (the exported language feature CSParameterLocationProvider) under the parameter
		/// selector, started on an argument of a call: the next arguments are picked in turn, round to the first, each shown
		/// with its neighbours.
		/// </summary>
		[Fact]
		public void TheSecondCSharpReaderPicksACallsArgumentsInTurn() {
			const string code = "class C {\n  void M(int a, int b, int c, int d) {\n    M(1, 2,\n      3, d: 4);\n  }\n}";
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject(ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(), "P", "P", LanguageNames.CSharp,
				metadataReferences: new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) }));
			Document document = workspace.AddDocument(project.Id, "C.cs", SourceText.From(code));
			SemanticModel model = document.GetSemanticModelAsync().Result;
			SyntaxNode argument = model.SyntaxTree.GetRoot().DescendantNodes().OfType<ArgumentSyntax>().Single(a => a.ToString() == "2");

			var textDocument = new Mock<ITextDocument>();
			textDocument.Setup(d => d.FilePath).Returns("/src/C.cs");
			textDocument.As<ICodeAnalysisDocumentProvider>().Setup(p => p.GetDocument()).Returns(document);
			var view = new Mock<ITextView> { DefaultValue = DefaultValue.Mock };
			view.Setup(v => v.TextBuffer).Returns(new EditorTextModel.TextBuffer(code).ToCRTextBuffer());
			view.Setup(v => v.TextDocument).Returns(textDocument.Object);
			var scrolledTo = new List<string>();
			int? end = null;
			view.Setup(v => v.MakeVisiblePosition(It.IsAny<int>())).Callback<int>(position => {
				if (end == null) {
					end = position;
					return;
				}
				scrolledTo.Add(code.Substring(position, end.Value - position));
				end = null;
			});

			var provider = new CSParameterLocationProvider();
			Assert.Equal(LanguageNames.CSharp, provider.Language);
			provider.Init(new ParameterSelectorContext { View = view.Object, Document = textDocument.Object, Model = model, TargetParameterOrArgument = argument });
			ParameterSelector.ParameterSelector selector = ParameterSelector.ParameterSelector.Start(provider, new Mock<IParameterSelectorApplier>(MockBehavior.Strict).Object,
				new SyntaxViewOptionServices(null, Mock.Of<IFormattingOptionsService>()));
			Assert.True(selector.IsActive);
			selector.FocusNext();
			selector.FocusNext();
			selector.FocusNext();

			// From 2 (at the caret) to 3, d: 4 and round to 1, each shown from its previous to its next argument.
			Assert.Equal(new[] { "2,\n      3, d: 4", "3, d: 4", "1, 2" }, scrolledTo);
			Assert.False(selector.Accept());
		}

		/// <summary>
		/// Started on an argument of a constructor call that is itself an argument of a method call, each signature reader
		/// (both C# ones and the Visual Basic one) lists the constructor call's arguments, not the outer call's.
		/// </summary>
		[Fact]
		public void EachReaderPicksTheArgumentsOfTheCallThatHoldsTheArgument() {
			const string cs = "class D {\n  public D(int x, int y) { }\n}\nclass C {\n  void M(int a, D b) {\n    M(1, new D(2,\n      3));\n  }\n}";
			const string vb = "Class D\n  Public Sub New(x As Integer, y As Integer)\n  End Sub\nEnd Class\nClass C\n  Sub M(a As Integer, b As D)\n    M(1, New D(2,\n      3))\n  End Sub\nEnd Class";

			// From 2 (at the caret) to 3, shown with its previous argument.
			Assert.Equal(new[] { "2,\n      3" }, FocusNextFromArgument(new CSParameterLocationProvider(), LanguageNames.CSharp, cs, "2"));
			Assert.Equal(new[] { "2,\n      3" }, FocusNextFromArgument(new CSSignatureMarkingProvider(), LanguageNames.CSharp, cs, "2"));
			Assert.Equal(new[] { "2,\n      3" }, FocusNextFromArgument(new VBParameterLocationProvider(), LanguageNames.VisualBasic, vb, "2"));
		}

		/// <summary>
		/// Starts the selector with the given reader on the argument of the given text, moves the focus to the next argument
		/// and gives the text scrolled into view.
		/// </summary>
		static List<string> FocusNextFromArgument(SignatureMarkingProviderBase provider, string language, string code, string argumentText) {
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject(ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(), "P", "P", language,
				metadataReferences: new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) }));
			Document document = workspace.AddDocument(project.Id, language == LanguageNames.CSharp ? "C.cs" : "C.vb", SourceText.From(code));
			SemanticModel model = document.GetSemanticModelAsync().Result;
			SyntaxNode argument = model.SyntaxTree.GetRoot().DescendantNodes()
				.Single(n => (n is ArgumentSyntax || n is Microsoft.CodeAnalysis.VisualBasic.Syntax.ArgumentSyntax) && n.ToString() == argumentText);

			var textDocument = new Mock<ITextDocument>();
			textDocument.Setup(d => d.FilePath).Returns(document.Name);
			textDocument.As<ICodeAnalysisDocumentProvider>().Setup(p => p.GetDocument()).Returns(document);
			var view = new Mock<ITextView> { DefaultValue = DefaultValue.Mock };
			view.Setup(v => v.TextBuffer).Returns(new EditorTextModel.TextBuffer(code).ToCRTextBuffer());
			view.Setup(v => v.TextDocument).Returns(textDocument.Object);
			var scrolledTo = new List<string>();
			int? end = null;
			view.Setup(v => v.MakeVisiblePosition(It.IsAny<int>())).Callback<int>(position => {
				if (end == null) {
					end = position;
					return;
				}
				scrolledTo.Add(code.Substring(position, end.Value - position));
				end = null;
			});

			provider.Init(new ParameterSelectorContext { View = view.Object, Document = textDocument.Object, Model = model, TargetParameterOrArgument = argument });
			ParameterSelector.ParameterSelector selector = ParameterSelector.ParameterSelector.Start(provider, new Mock<IParameterSelectorApplier>(MockBehavior.Strict).Object,
				new SyntaxViewOptionServices(null, Mock.Of<IFormattingOptionsService>()));
			selector.FocusNext();
			return scrolledTo;
		}
	}
}
