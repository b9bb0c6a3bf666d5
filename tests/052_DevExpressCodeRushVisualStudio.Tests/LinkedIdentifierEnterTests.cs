using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DevExpress.CodeAnalysis.LinkedIdentifiers;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.Templates;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.Services;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.VisualStudio.Tests {
	public class LinkedIdentifierEnterTests {
		class Command : CommandExecutingEventArgs {
			readonly string name;
			public Command(string name) : base("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}", 3, null, null, false) { this.name = name; }
			public override string CommandName => name;
		}

		/// <summary>
		/// Enter inside an active link, as the engine composes the break service over its linked identifiers: a selected
		/// completion is accepted through Edit.InsertTab, else the completion is dismissed; either way the line break is
		/// not made. Outside a link, or for another command, Enter is left alone.
		/// </summary>
		[Fact]
		public void EnterInAnActiveLinkAcceptsOrDismissesTheCompletionInsteadOfBreakingTheLine() {
			int caret = 5;
			var view = new Mock<ITextView> { DefaultValue = DefaultValue.Mock };
			view.Setup(v => v.Caret.CaretPosition).Returns(() => caret);
			var context = Mock.Of<IActiveContextServices>(c => c.GetActiveTextView() == view.Object && c.GetActiveTextDocument().FilePath == "A.cs");
			var completion = new Mock<ICompletionServices>();
			completion.Setup(c => c.IsCompletionActive(true)).Returns(true);
			var commands = new Mock<ICommandRegistration>();
			var events = new Mock<IVSEvents>();
			var container = new CompositionContainer(new TypeCatalog(typeof(LinksBreakService), typeof(LinkedIdentifierServices), typeof(TemplateEngine)));
			container.ComposeExportedValue(context);
			container.ComposeExportedValue(completion.Object);
			container.ComposeExportedValue(commands.Object);
			container.ComposeExportedValue(events.Object);
			foreach (IStartable part in container.GetExportedValues<IStartable>())
				part.Start();
			container.GetExportedValue<ILinkedIdentifierServices>().Link("A.cs", new[] { new System.Collections.Generic.KeyValuePair<int, int>(3, 4) }, false);

			Command Enter(string name = "Edit.BreakLine") {
				var command = new Command(name);
				events.Raise(e => e.CommandExecuting += null, command);
				return command;
			}
			completion.Setup(c => c.HasSelectedCompletion(false)).Returns(true);
			Assert.True(Enter().CancelDefault);
			commands.Verify(c => c.Execute("Edit.InsertTab", null), Times.Once());
			completion.Setup(c => c.HasSelectedCompletion(false)).Returns(false);
			Assert.True(Enter().CancelDefault);
			completion.Verify(c => c.DismissAll(), Times.Once());
			Assert.False(Enter("Edit.LineDown").CancelDefault);
			caret = 10;
			Assert.False(Enter().CancelDefault);
			commands.Verify(c => c.Execute("Edit.InsertTab", null), Times.Once());
		}
	}
}
