using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using DevExpress.CodeAnalysis.Selection;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Language.Intellisense;
using Moq;
using Xunit;
using VsSnapshot = Microsoft.VisualStudio.Text.ITextSnapshot;
using VsSnapshotSpan = Microsoft.VisualStudio.Text.SnapshotSpan;

namespace DevExpress.CodeRush.Selection.Embeddings.Tests {
	public class EmbeddingLightBulbTests {
		const string Code = "class C\r\n{\r\n    void M()\r\n    {\r\n        int a = 1;\r\n        a++;\r\n    }\r\n}\r\n";

		[Fact]
		public void TheLightBulbOffersTheEmbeddingsInGroupsAndInvokingOneEmbedsTheSelection() {
			var workspace = new AdhocWorkspace();
			Document document = workspace.AddDocument(workspace.AddProject("Embed", LanguageNames.CSharp).Id, "C.cs", SourceText.From(Code));
			string buffer = Code;
			var replacements = new List<(int start, int length, string text)>();
			var edit = new Mock<ITextEdit>();
			edit.Setup(e => e.Replace(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<string>()))
				.Callback<int, int, string>((start, length, text) => replacements.Add((start, length, text))).Returns(true);
			edit.Setup(e => e.Apply()).Callback(() => {
				foreach (var r in replacements.OrderByDescending(r => r.start))
					buffer = buffer.Remove(r.start, r.length).Insert(r.start, r.text);
			});
			var textBuffer = new Mock<ITextBuffer>();
			textBuffer.Setup(b => b.CreateEdit(It.IsAny<object>())).Returns(edit.Object);
			var selection = TextSpan.FromBounds(Code.IndexOf("int a"), Code.IndexOf("a++;") + 4);
			var context = new Mock<IActiveContextServices>();
			context.Setup(c => c.GetActiveDocument()).Returns(document);
			context.Setup(c => c.GetActiveTextDocument()).Returns(new Mock<ITextDocument>().Object);
			context.Setup(c => c.GetActiveRoslynLanguage()).Returns(LanguageNames.CSharp);
			context.Setup(c => c.GetSelectionSpan()).Returns(selection);
			context.Setup(c => c.GetActiveTextBuffer()).Returns(textBuffer.Object);

			// The light bulb's source as the editor gets it from the plug-in's composition.
			var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(EmbedAction).Assembly), new TypeCatalog(typeof(SmartSelectionService)));
			var container = new CompositionContainer(catalog);
			container.ComposeExportedValue(context.Object);
			var source = container.GetExportedValues<ISuggestedActionsSourceProvider>().Single().CreateSuggestedActionsSource(null, null);
			var snapshot = new Mock<VsSnapshot>();
			snapshot.Setup(s => s.Length).Returns(Code.Length);
			var range = new VsSnapshotSpan(snapshot.Object, selection.Start, selection.Length);

			var sets = source.GetSuggestedActions(null, range, CancellationToken.None).ToList();
			Assert.Equal(new[] { new[] { "try/catch", "try/finally", "try/catch/finally" }, new[] { "region" } },
				sets.Select(s => s.Actions.Select(a => a.DisplayText).ToArray()).ToArray());
			sets[0].Actions.First().Invoke(CancellationToken.None);
			for(int i = 0; i < 100 && buffer == Code; i++)
				Thread.Sleep(50);
			Assert.Contains("        try\r\n        {\r\n            int a = 1;\r\n            a++;\r\n        }\r\n        catch (System.Exception ex)", buffer);
		}
	}
}
