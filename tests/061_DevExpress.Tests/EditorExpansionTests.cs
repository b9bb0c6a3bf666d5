using System;
using System.ComponentModel.Composition.Hosting;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.Foundation.Templates;
using DevExpress.CodeRush.Intellisense;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;
using IParameter = DevExpress.CodeRush.Intellisense.IParameter;

namespace System.Runtime.CompilerServices {
	[AttributeUsage(AttributeTargets.Method)]
	sealed class ModuleInitializerAttribute : Attribute { }
}

namespace DevExpress.CodeRush.VSIntelliRush.Tests {
	static class WpfStandIn {
		/// <summary>WPF's PresentationCore, which Mono lacks (the engine's completion model names its image type), is its stand-in.</summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void HandIn() {
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				if (new System.Reflection.AssemblyName(args.Name).Name != "PresentationCore")
					return null;
				string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn", "PresentationCore.dll");
				return System.IO.File.Exists(path) ? System.Reflection.Assembly.LoadFrom(path) : null;
			};
		}
	}

	public class EditorExpansionTests {
		static IParameter Parameter(string name, bool optional = false) {
			var parameter = new Mock<IParameter>();
			parameter.Setup(p => p.Name).Returns(name);
			parameter.Setup(p => p.IsOptional).Returns(optional);
			return parameter.Object;
		}

		/// <summary>
		/// Commits Add(key, value, [replace], after) over the typed "Ad" of "list.Ad" through the editor's expansion service
		/// (the presenter's provider's CodeRushExpansionService, with the composed expansion factory and template engine);
		/// returns the buffer's text and the selection and caret the expansion leaves.
		/// </summary>
		static string Commit(bool useTextFields, out int[] selection, out int caret) {
			// The editor's buffer (its undo is the IDE's, which opens no undo unit here).
			var text = new System.Text.StringBuilder("int x;\nlist.Ad");
			var textBuffer = new Mock<ITextBuffer>();
			textBuffer.Setup(b => b.Insert(It.IsAny<int>(), It.IsAny<string>())).Callback<int, string>((position, inserted) => text.Insert(position, inserted));
			textBuffer.Setup(b => b.DeleteLeft(It.IsAny<int>(), It.IsAny<int>())).Callback<int, int>((position, length) => text.Remove(position - length, length));
			ITextBuffer buffer = textBuffer.Object;
			var document = new Mock<ITextDocument>();
			document.Setup(d => d.TextBuffer).Returns(buffer);
			document.Setup(d => d.FilePath).Returns("/src/C.cs");
			int[] selected = null;
			int caretAt = -1;
			var view = new Mock<ITextView>();
			var textSelection = new Mock<ITextSelection>();
			textSelection.Setup(s => s.Select(It.IsAny<int>(), It.IsAny<int>())).Callback<int, int>((anchor, active) => selected = new[] { anchor, active });
			var textCaret = new Mock<ITextCaret>();
			textCaret.Setup(c => c.MoveTo(It.IsAny<int>())).Callback<int>(position => caretAt = position);
			view.Setup(v => v.Selection).Returns(textSelection.Object);
			view.Setup(v => v.Caret).Returns(textCaret.Object);
			var context = new Mock<IActiveContextServices>();
			context.Setup(c => c.GetActiveTextDocument()).Returns(document.Object);
			context.Setup(c => c.GetActiveTextView()).Returns(view.Object);
			context.Setup(c => c.GetActiveTextBuffer()).Returns(buffer);
			var typed = new Mock<ITrackingSpan>();
			typed.Setup(s => s.Span).Returns(new TextSpan(12, 2));
			var completionSet = new Mock<ICompletionSet>();
			completionSet.As<ITextCompletionSet>().Setup(s => s.ApplicableTo).Returns(typed.Object);
			var session = new Mock<ICompletionSession>();
			session.Setup(s => s.SelectedCompletionSet).Returns(completionSet.Object);
			var method = new Mock<IMethod>();
			method.Setup(m => m.Name).Returns("Add");
			method.Setup(m => m.Parameters).Returns(new[] { Parameter("key"), Parameter("value"), Parameter("replace", true), Parameter("after") });

			var container = new CompositionContainer(new TypeCatalog(typeof(ExpansionFactory), typeof(TemplateEngine)));
			Type serviceType = typeof(IIntelliRushExpansionClient).Assembly.GetType("DevExpress.CodeRush.VSIntelliRush.CodeRushExpansionService");
			var service = (IExpansionService)Activator.CreateInstance(serviceType, container.GetExportedValue<IExpansionFactory>(), null, session.Object, useTextFields,
				null, container.GetExportedValue<ITemplateEngine>(), context.Object, Mock.Of<ILanguageFeatures>());
			service.CommitExpansion(new CommitExpansionArgs { Method = method.Object, CommittedCharacter = ";", InsertCharacter = true });
			selection = selected;
			caret = caretAt;
			return text.ToString();
		}

		[Fact]
		public void InTheEditorAPickedMethodIsExpandedOverTheTypedNameAsATemplate() {
			int[] selection;
			int caret;
			// With text fields: the required arguments up to the first optional one, the first selected; the typed ';' after the call.
			Assert.Equal("int x;\nlist.Add(key, value);", Commit(true, out selection, out caret));
			Assert.Equal(new[] { 16, 19 }, selection);
			// Without: empty parentheses, the caret inside them.
			Assert.Equal("int x;\nlist.Add();", Commit(false, out selection, out caret));
			Assert.Null(selection);
			Assert.Equal(16, caret);
		}
	}
}
