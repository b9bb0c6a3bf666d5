using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.Undo;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Core;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.Selection.Embeddings.Tests {
	public class SelectionActionsTests {
		/// <summary>Mono has no WPF: the image type that the editor view's signatures name comes from its stand-in.</summary>
		static SelectionActionsTests() {
			System.AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				if (new System.Reflection.AssemblyName(args.Name).Name != "PresentationCore")
					return null;
				string path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn", "PresentationCore.dll");
				return System.IO.File.Exists(path) ? System.Reflection.Assembly.LoadFrom(path) : null;
			};
		}

		// A parentheses action as the engine's composition joins it (with the marker engine, whose processing of the changes it suspends), over an editor whose
		// view has the selection and whose buffer takes the edit; gives the text and the caret's place afterwards.
		static (string text, int? caret) Run(string actionName, string code, TextSpan selection, string language = "CSharp") {
			string text = code;
			int? caret = null;
			var buffer = new Mock<ITextBuffer>();
			buffer.Setup(b => b.GetText(It.IsAny<TextSpan>())).Returns<TextSpan>(span => text.Substring(span.Start, span.Length));
			buffer.Setup(b => b.Delete(It.IsAny<int>(), It.IsAny<int>())).Callback<int, int>((start, length) => text = text.Remove(start, length));
			buffer.Setup(b => b.Insert(It.IsAny<int>(), It.IsAny<string>())).Callback<int, string>((start, inserted) => text = text.Insert(start, inserted));
			IParentUndoUnit parent = null;
			buffer.Setup(b => b.TryOpenParentUndo(It.IsAny<string>(), out parent)).Returns(false);
			var selectionMock = new Mock<ITextSelection>();
			selectionMock.Setup(s => s.IsEmpty).Returns(selection.IsEmpty);
			selectionMock.Setup(s => s.Mode).Returns(TextSelectionMode.Stream);
			selectionMock.Setup(s => s.StartPosition).Returns(selection.Start);
			selectionMock.Setup(s => s.EndPosition).Returns(selection.End);
			var caretMock = new Mock<ITextCaret>();
			caretMock.Setup(c => c.MoveTo(It.IsAny<int>())).Callback<int>(position => caret = position);
			var view = new Mock<ITextView>();
			view.Setup(v => v.Selection).Returns(selectionMock.Object);
			view.Setup(v => v.Caret).Returns(caretMock.Object);
			var context = new Mock<IActiveContextServices>();
			context.Setup(c => c.GetActiveTextBuffer()).Returns(buffer.Object);
			context.Setup(c => c.GetActiveTextView()).Returns(view.Object);
			context.Setup(c => c.GetActiveDocumentLanguage()).Returns(language);

			var catalog = new AssemblyCatalog(typeof(EmbedAction).Assembly);
			var container = new CompositionContainer(catalog);
			container.ComposeExportedValue(context.Object);
			var markers = new Mock<IMarkerEngine>(MockBehavior.Strict);
			var order = new MockSequence();
			markers.InSequence(order).Setup(m => m.SuppressProcessTextChanging());
			markers.InSequence(order).Setup(m => m.RestoreProcessTextChanging());
			container.ComposeExportedValue(markers.Object);
			container.ComposeExportedValue(new Mock<DevExpress.CodeRush.Foundation.Contexts.IContextProviderServices>().Object);
			IAction action = container.GetExportedValues<IAction>().Single(a => a.ActionName == actionName);
			var info = new ActionExecuteInfo();
			action.DoExecute(info);
			Assert.True(info.Handled);
			markers.Verify(m => m.RestoreProcessTextChanging(), Times.Once);
			return (text, caret);
		}

		[Fact]
		public void TheSelectionIsEmbeddedInParentheses() {
			const string code = "var ok = a && b;";
			var span = TextSpan.FromBounds(9, 15);
			Assert.Equal(("var ok = (a && b);", (int?)null), Run("EmbedParentheses", code, span));
			Assert.Equal(("var ok = (a && b);", (int?)9), Run("EmbedParentheses(PlaceCaretBefore)", code, span));
			Assert.Equal("var ok = !(a && b);", Run("EmbedNotParentheses", code, span).text);
			Assert.Equal("ok = Not (a AndAlso b)", Run("EmbedNotParentheses", "ok = a AndAlso b", TextSpan.FromBounds(5, 16), "Visual Basic").text);
		}

		// The advanced selection plug-in as the engine's composition joins it to the smart-selection service and the IDE's
		// events, over a view of one file whose selection the test sets; its actions are run as the engine runs them.
		[Fact]
		public void MultiSelectKeepsTheSelectionsAdded_AndDeleteRemovesThemAll_CamelCaseDeletesAWord() {
			string text = "int firstValue = XMLReader.Count;\n";
			SourceText Source() => SourceText.From(text);
			var buffer = new Mock<ITextBuffer>();
			buffer.Setup(b => b.GetText(It.IsAny<TextSpan>())).Returns<TextSpan>(span => text.Substring(span.Start, span.Length));
			buffer.Setup(b => b.Delete(It.IsAny<int>(), It.IsAny<int>())).Callback<int, int>((start, length) => text = text.Remove(start, length));
			buffer.Setup(b => b.GetLineNumberContainingPosition(It.IsAny<int>())).Returns<int>(p => Source().Lines.GetLineFromPosition(p).LineNumber);
			buffer.Setup(b => b.GetLineStartPosition(It.IsAny<int>())).Returns<int>(l => Source().Lines[l].Start);
			buffer.Setup(b => b.GetLineEndPosition(It.IsAny<int>())).Returns<int>(l => Source().Lines[l].End);
			TextSpan selected = default;
			int caret = 0;
			var selection = new Mock<ITextSelection>();
			selection.Setup(s => s.IsEmpty).Returns(() => selected.IsEmpty);
			selection.Setup(s => s.StartPosition).Returns(() => selected.Start);
			selection.Setup(s => s.EndPosition).Returns(() => selected.End);
			var caretMock = new Mock<ITextCaret>();
			caretMock.Setup(c => c.CaretPosition).Returns(() => caret);
			var view = new Mock<ITextView>();
			view.Setup(v => v.Selection).Returns(selection.Object);
			view.Setup(v => v.Caret).Returns(caretMock.Object);
			view.Setup(v => v.TextBuffer).Returns(buffer.Object);
			var document = new Mock<ITextDocument>();
			document.Setup(d => d.FilePath).Returns("C:\\code\\a.cs");
			document.Setup(d => d.TextBuffer).Returns(buffer.Object);
			var context = new Mock<IActiveContextServices>();
			context.Setup(c => c.GetActiveTextDocument()).Returns(document.Object);
			context.Setup(c => c.GetActiveTextView()).Returns(view.Object);

			var vsEventsType = typeof(DevExpress.CodeRush.VisualStudio.IVSEvents).Assembly.GetType("DevExpress.CodeRush.VisualStudio.VSEvents", true);
			var container = new CompositionContainer(new TypeCatalog(typeof(AdvancedSelectionPlugIn), typeof(DevExpress.CodeAnalysis.Selection.SmartSelectionService), vsEventsType));
			container.ComposeExportedValue(context.Object);
			container.ComposeExportedValue(new Mock<ITextDocumentServices>().Object);
			var vsEvents = container.GetExportedValue<DevExpress.CodeRush.VisualStudio.IVSEvents>();
			var plugIn = container.GetExportedValues<DevExpress.CodeRush.Platform.IStartable>().OfType<AdvancedSelectionPlugIn>().Single();
			((DevExpress.CodeRush.Platform.IStartable)plugIn).Start();
			var components = (System.ComponentModel.IContainer)typeof(AdvancedSelectionPlugIn).GetField("components", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(plugIn);
			void Run(string actionName) => components.Components.OfType<DevExpress.CodeRush.Engine.Action>().Single(a => a.ActionName == actionName).DoExecute(new ActionExecuteInfo());
			bool Delete() {
				var args = new DevExpress.CodeRush.VisualStudio.CommandExecutingEventArgs("{5EFC7975-14BC-11CF-9B2B-00AA00573819}", 17, null, null, false);
				typeof(DevExpress.CodeRush.VisualStudio.CommandEventArgs).GetMethod("SetCommandName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(args, new object[] { "Edit.Delete" });
				vsEvents.RaiseCommandExecuting(args);
				return args.CancelDefault;
			}

			selected = new TextSpan(0, 4);             // "int "
			Run("MultiSelectAdd");
			selected = new TextSpan(17, 3);            // "XML"
			Run("MultiSelectAdd");
			selected = new TextSpan(26, 6);            // ".Count"
			Run("MultiSelectAdd");
			Run("MultiSelectUndo");
			Run("MultiSelectUndo");
			Run("MultiSelectRedo");
			Assert.True(Delete());
			Assert.Equal("firstValue = Reader.Count;\n", text);
			// The list is used up: the IDE deletes as usual.
			Assert.False(Delete());

			caret = text.IndexOf(" =");                // after "firstValue"
			Run("CamelCaseDeleteLeft");
			Assert.Equal("first = Reader.Count;\n", text);
			caret = text.IndexOf("Reader");
			Run("CamelCaseDeleteRight");
			Assert.Equal("first = .Count;\n", text);
		}
	}
}
