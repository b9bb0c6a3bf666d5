using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using DevExpress.CodeAnalysis.TargetPicker;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualizePlugins.TargetPicker;
using DevExpress.CodeRush.VisualizePlugins.TargetPicker.Options;
using DevExpress.CodeRush.Win32;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.VisualizePlugins.Tests {
	public class TargetPickerTests {
		sealed class Picker {
			public ITargetPickerService Service;
			public ITargetPickerFactory Factory;
			public AdhocWorkspace Workspace;
			public Document Document;
			/// <summary>Each location the arrow goes to: the text from its position to the end of its line.</summary>
			public readonly List<string> Shown = new List<string>();
		}

		/// <summary>The target picker's service and factory as the engine composes them, over one document of an <see cref="AdhocWorkspace"/>.</summary>
		static Picker Compose(string code, string language) {
			var picker = new Picker { Workspace = new AdhocWorkspace() };
			Project project = picker.Workspace.AddProject(ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(), "P", "P", language,
				metadataReferences: new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) }));
			picker.Document = picker.Workspace.AddDocument(project.Id, language == LanguageNames.CSharp ? "C.cs" : "C.vb", SourceText.From(code));

			var textDocument = new Mock<ITextDocument>();
			var view = new Mock<ITextView> { DefaultValue = DefaultValue.Mock };
			var context = new Mock<IActiveContextServices>();
			context.Setup(c => c.GetActiveTextDocument()).Returns(textDocument.Object);
			context.Setup(c => c.GetActiveTextView()).Returns(view.Object);
			context.Setup(c => c.GetActiveTextBuffer()).Returns(Mock.Of<ITextBuffer>());
			var workspaceServices = new Mock<IWorkspaceServices>();
			workspaceServices.Setup(w => w.GetActiveWorkspace()).Returns(picker.Workspace);
			var options = new Mock<ITargetPickerOptionsProvider>();
			options.Setup(o => o.Appearance).Returns(new TargetPickerOptions());

			Assembly assembly = typeof(TargetPickerFactory).Assembly;
			var container = new CompositionContainer(new TypeCatalog(typeof(TargetPickerFactory), assembly.GetType("DevExpress.CodeRush.VisualizePlugins.TargetPicker.TargetPickerService")));
			container.ComposeExportedValue(context.Object);
			container.ComposeExportedValue(workspaceServices.Object);
			container.ComposeExportedValue("Editor", Mock.Of<IMouseEvents>());
			container.ComposeExportedValue(Mock.Of<IVSKeyboardEvents>());
			container.ComposeExportedValue(Mock.Of<ITextViewServices>());
			container.ComposeExportedValue(options.Object);
			picker.Service = container.GetExportedValue<ITargetPickerService>();
			picker.Factory = container.GetExportedValue<ITargetPickerFactory>();
			picker.Service.LocationChanged += (sender, location) => {
				int position = location.InsertionInfo.Position;
				picker.Shown.Add(code.Substring(position, code.IndexOf('\n', position) - position));
			};
			return picker;
		}

		static ITargetPickerSolutionChangeManager Start(Picker picker, string language, SyntaxNode target, object change) {
			var info = new TargetPickerInfo { TargetDocument = picker.Document, TargetNode = target, Info = new TargetPickerChangeInfo(change) };
			ITargetPickerLanguageHelper helper = picker.Factory.CreateLanguageHelper(language);
			ITargetPickerSolutionChangeManager manager = picker.Factory.CreateChangeManager(language);
			manager.Info = info;
			picker.Service.Start(picker.Factory.CreateLocationProvider(info, helper, true), manager);
			return manager;
		}

		static SyntaxNode Statement(Document document, string text) {
			return document.GetSyntaxRootAsync().Result.DescendantNodes().First(n => n.ToString() == text && n.GetType().Name.EndsWith("StatementSyntax"));
		}

		[Fact]
		public void TheTargetPickerMovesAStatementToThePickedPlace() {
			string code = "class C {\n  void M() {\n    int a = 1;\n    int b = a;\n    Log(a);\n    // c\n    Log(2);\n    Log(b);\n  }\n  void Log(int x) { }\n}\n";
			Picker picker = Compose(code, LanguageNames.CSharp);
			SyntaxNode target = Statement(picker.Document, "Log(b);");
			bool accepted = false;
			picker.Service.Accepted += (sender, e) => accepted = true;
			Start(picker, "C#", target, new ReplacementInfo(target));

			Assert.True(picker.Service.IsActive);
			picker.Service.MoveUp(2);
			picker.Service.MoveUp();
			picker.Service.MoveUp();
			picker.Service.MoveEnd();
			picker.Service.MoveHome();
			picker.Service.MoveDown(2);
			// It starts at the statement itself; it goes no higher than the line after the declaration of b, which the
			// statement uses (a comment block is a place of its own), and no lower than the block's end.
			Assert.Equal(new[] { "Log(b);", "// c", "Log(a);", "}", "Log(a);", "Log(2);" }, picker.Shown);

			picker.Service.Accept();
			Assert.False(picker.Service.IsActive);
			Assert.True(accepted);
			string result = picker.Workspace.CurrentSolution.GetDocument(picker.Document.Id).GetTextAsync().Result.ToString();
			Assert.Equal("class C {\n  void M() {\n    int a = 1;\n    int b = a;\n    Log(a);\n    // c\n    Log(b);\n    Log(2);\n  }\n  void Log(int x) { }\n}\n", result);
		}

		[Fact]
		public void TheVisualBasicTargetPickerSkipsBlockStatementsAndKeepsDocCommentsWithTheirMembers() {
			string code = "Class C\n    Sub A()\n    End Sub\n    \'\'\' <summary>B</summary>\n    Sub B()\n    End Sub\n    Sub T()\n    End Sub\nEnd Class\n";
			Picker picker = Compose(code, LanguageNames.VisualBasic);
			SyntaxNode target = picker.Document.GetSyntaxRootAsync().Result.DescendantNodes().OfType<Microsoft.CodeAnalysis.VisualBasic.Syntax.MethodBlockSyntax>().Last();
			SyntaxNode newMethod = Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.ParseCompilationUnit("Class X\nSub N()\nEnd Sub\nEnd Class\n").DescendantNodes().OfType<Microsoft.CodeAnalysis.VisualBasic.Syntax.MethodBlockSyntax>().Single();
			Start(picker, "Visual Basic", target, new InsertionBeforeInfo(new[] { newMethod }));
			picker.Service.MoveHome();
			picker.Service.MoveDown();
			picker.Service.MoveEnd();
			picker.Service.MoveUp(3);
			picker.Service.MoveDown();

			// Not the class's own statement, Sub B's start (its doc comment would be parted from it) or the End statements.
			Assert.Equal(new[] { "Sub T()", "Sub A()", "\'\'\' <summary>B</summary>", "End Class", "Sub A()", "\'\'\' <summary>B</summary>" }, picker.Shown);
			picker.Service.Accept();
			string result = picker.Workspace.CurrentSolution.GetDocument(picker.Document.Id).GetTextAsync().Result.ToString();
			Assert.Equal("Class C\n    Sub A()\n    End Sub\n    Sub N()\n    End Sub\n    \'\'\' <summary>B</summary>\n    Sub B()\n    End Sub\n    Sub T()\n    End Sub\nEnd Class\n", result);
		}
	}
}
