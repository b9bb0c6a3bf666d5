using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DevExpress.CodeAnalysis.Selection;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.Selection.Embeddings.Tests {
	public class EmbedSelectionTests {
		const string Code = "class C\r\n{\r\n    void M()\r\n    {\r\n        int a = 1;\r\n        a++;\r\n    }\r\n}\r\n";

		// The embedding action as the engine's composition joins it to the smart-selection service, over an editor whose
		// active document is a Roslyn document and whose buffer takes the edit.
		static string Run(string actionName, TextSpan selection) {
			var workspace = new AdhocWorkspace();
			Document document = workspace.AddDocument(workspace.AddProject("Embed", LanguageNames.CSharp).Id, "C.cs", SourceText.From(Code));
			string buffer = Code;
			var edit = new Mock<ITextEdit>();
			var replacements = new System.Collections.Generic.List<(int start, int length, string text)>();
			edit.Setup(e => e.Replace(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<string>()))
				.Callback<int, int, string>((start, length, text) => replacements.Add((start, length, text))).Returns(true);
			edit.Setup(e => e.Apply()).Callback(() => {
				foreach (var r in replacements.OrderByDescending(r => r.start))
					buffer = buffer.Remove(r.start, r.length).Insert(r.start, r.text);
			});
			var textBuffer = new Mock<ITextBuffer>();
			textBuffer.Setup(b => b.CreateEdit(It.IsAny<object>())).Returns(edit.Object);
			var context = new Mock<IActiveContextServices>();
			context.Setup(c => c.GetActiveDocument()).Returns(document);
			context.Setup(c => c.GetActiveRoslynLanguage()).Returns(LanguageNames.CSharp);
			context.Setup(c => c.GetSelectionSpan()).Returns(selection);
			context.Setup(c => c.GetActiveTextBuffer()).Returns(textBuffer.Object);

			var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(EmbedAction).Assembly), new TypeCatalog(typeof(SmartSelectionService)));
			var container = new CompositionContainer(catalog);
			container.ComposeExportedValue(context.Object);
			IAction action = container.GetExportedValues<IAction>().Single(a => a.ActionName == actionName);
			var info = new ActionExecuteInfo();
			action.DoExecute(info);
			Assert.True(info.Handled);
			return buffer;
		}

		[Fact]
		public void TheSelectedStatementsAreEmbeddedInTryCatch() {
			int start = Code.IndexOf("        int a");
			string text = Run("EmbedTryCatch", TextSpan.FromBounds(start + 8, Code.IndexOf("a++;") + 4));
			Assert.Equal("class C\r\n{\r\n    void M()\r\n    {\r\n        try\r\n        {\r\n            int a = 1;\r\n            a++;\r\n        }\r\n" +
				"        catch (System.Exception ex)\r\n        {\r\n        }\r\n    }\r\n}\r\n", text);
		}

		[Fact]
		public void ASelectionEndingAtALineStartLeavesThatLineOutOfTheRegion() {
			int start = Code.IndexOf("        int a");
			string text = Run("EmbedRegion", TextSpan.FromBounds(start, Code.IndexOf("        a++;")));
			Assert.Equal("class C\r\n{\r\n    void M()\r\n    {\r\n        #region Region\r\n        int a = 1;\r\n        #endregion\r\n" +
				"        a++;\r\n    }\r\n}\r\n", text);
		}
	}
}
