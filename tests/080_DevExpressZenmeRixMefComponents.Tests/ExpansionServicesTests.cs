using System;
using System.Linq;
using System.Reflection;
using DevExpress.CodeRush.Core;
using DevExpress.IntelliRush.Core;
using DevExpress.ZenmeRix.Margins;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Moq;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;
using IParameter = DevExpress.IntelliRush.Core.IParameter;
using Completion = Microsoft.VisualStudio.Language.Intellisense.Completion;
using CompletionSet = Microsoft.VisualStudio.Language.Intellisense.CompletionSet;

namespace DevExpress.ZenmeRix.MefComponents.Tests {
	/// <summary>
	/// The IntelliRush presenter's expansion services: a method picked in the list replaces the typed part of its
	/// name (the session's applicable span) with its call.
	/// </summary>
	public class ExpansionServicesTests {
		static IExpansionService Service(string name, params object[] args) {
			Type type = typeof(MarginConstants).Assembly.GetType("DevExpress.ZenmeRix.MefComponents.IntelliRush." + name);
			return (IExpansionService)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
		}

		static IMethod Method(string name, params IParameter[] parameters) {
			Mock<IMethod> method = new Mock<IMethod>();
			method.Setup(m => m.Name).Returns(name);
			method.Setup(m => m.Parameters).Returns(parameters);
			return method.Object;
		}

		static IParameter Parameter(string name, bool isOut = false) {
			Mock<IParameter> parameter = new Mock<IParameter>();
			parameter.Setup(p => p.Name).Returns(name);
			parameter.Setup(p => p.IsOut).Returns(isOut);
			return parameter.Object;
		}

		/// <summary>A session over the buffer whose selected set applies to the text typed at its end.</summary>
		static Mock<ICompletionSession> Session(ITextBuffer buffer, int typedLength, ITextView view = null) {
			ITextSnapshot snapshot = buffer.CurrentSnapshot;
			ITrackingSpan typed = snapshot.CreateTrackingSpan(snapshot.Length - typedLength, typedLength, SpanTrackingMode.EdgeInclusive);
			Mock<ICompletionSession> session = new Mock<ICompletionSession>();
			session.Setup(s => s.SelectedCompletionSet).Returns(new CompletionSet("All", "All", typed, Enumerable.Empty<Completion>(), null));
			session.Setup(s => s.TextView).Returns(view);
			return session;
		}

		[Fact]
		public void CodeRushService_Expanded_WritesTheCallWithATextFieldForEachArgument_InTheActiveDocument() {
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new VeldeTro.TextExpansionEnginePlugin(), () => new DX_TextFieldEngine.TextFieldEnginePlugIn(), () => new MivoVo.CoreTextCommandsPlugIn());
			// The IDE's undo context, which the core opens around the edit.
			CoreTests.Core.Host.Answers["get_UndoContext"] = new CoreTests.InterfaceDouble(typeof(EnvDTE.UndoContext)).GetTransparentProxy();
			string code = "class C\n{\n  void M(System.Collections.Generic.Dictionary<int, int> d)\n  {\n    d.Ad\n  }\n}";
			EditorDocument document = Editor.Open("Expand.cs", code);
			document.SetCaret(5, 9);
			Mock<ICompletionSession> session = Session(new EditorTextModel.TextBuffer("    d.Ad"), 2);

			Service("CodeRushExpansionService", session.Object, true).CommitExpansion(new CommitExpansionArgs {
				Method = Method("Add", Parameter("key"), Parameter("value")), TypedString = ";", InsertCharacter = true });

			session.Verify(s => s.Dismiss());
			Assert.Contains("{ d.Add(key, value); }", document.Code);
			TextDocument textDocument = DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument;
			Assert.Equal(2, textDocument.TextFieldCount);
			// The caret at the first field ("key"), which the IDE's caret move makes the active one.
			Assert.Equal(new[] { 5, 11 }, new[] { DevExpress.CodeRush.Core.CodeRush.Caret.Line, DevExpress.CodeRush.Core.CodeRush.Caret.Offset });
		}

		[Fact]
		public void NoEditorService_WritesThePlainCall_CaretAfterIt_OrInsideEmptyParentheses() {
			EditorTextModel.TextBuffer buffer = new EditorTextModel.TextBuffer("dict.TryGe");
			Mock<ITextCaret> caret = new Mock<ITextCaret>();
			Mock<ITextView> view = new Mock<ITextView>();
			view.Setup(v => v.TextBuffer).Returns(buffer);
			view.Setup(v => v.Caret).Returns(caret.Object);
			Mock<ICompletionSession> session = Session(buffer, 5, view.Object);

			Service("NoEditorExpansionService", session.Object, null).CommitExpansion(new CommitExpansionArgs {
				Method = Method("TryGetValue", Parameter("key"), Parameter("value", isOut: true)), TypedString = ";", InsertCharacter = true });

			Assert.Equal("dict.TryGetValue(key, out value);", buffer.CurrentSnapshot.GetText());
			caret.Verify(c => c.MoveTo(It.Is<SnapshotPoint>(p => p.Position == buffer.CurrentSnapshot.Length)));
			session.Verify(s => s.Dismiss());

			buffer = new EditorTextModel.TextBuffer("list.Cl");
			view.Setup(v => v.TextBuffer).Returns(buffer);
			Service("NoEditorExpansionService", Session(buffer, 2, view.Object).Object, null).CommitExpansion(new CommitExpansionArgs {
				Method = Method("Clear"), TypedString = "(", InsertCharacter = true });

			Assert.Equal("list.Clear()", buffer.CurrentSnapshot.GetText());
			caret.Verify(c => c.MoveTo(It.Is<SnapshotPoint>(p => p.Position == "list.Clear(".Length)));
		}
	}
}
