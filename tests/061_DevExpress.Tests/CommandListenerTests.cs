using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Intellisense;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.IntelliRush.Options;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.VSIntelliRush.Tests {
	public class CommandListenerTests {
		const string Code = "class C { void M(int x) { M( x); } }";

		[Fact]
		public void TypedCharactersAndEditorCommandsReachTheCompletionListAsItsCommands() {
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject("P", LanguageNames.CSharp);
			Document document = workspace.AddDocument(project.Id, "C.cs", SourceText.From(Code));
			string language = "C#", selectedText = "List(Of T)";
			var selection = new TextSpan(Code.IndexOf("( x") + 2, 0);
			var activeContext = new Mock<IActiveContextServices>();
			activeContext.Setup(c => c.GetActiveDocument()).Returns(() => document);
			activeContext.Setup(c => c.GetActiveRoslynLanguage()).Returns(() => language);
			activeContext.Setup(c => c.GetSelectionSpan()).Returns(() => selection);
			var completion = new Mock<ICompletionServices>();
			bool separator, commit;
			completion.Setup(c => c.IsCommitCharacter(It.IsAny<char>(), out separator, out commit))
				.Callback(new IsCommitCharacterCallback((char ch, out bool isSeparator, out bool needCommit) => { isSeparator = needCommit = ch == '.' || ch == '('; }));
			completion.Setup(c => c.GetSelectedCompletionDisplayText()).Returns(() => selectedText);

			// The listener by type: the part's key processor derives from WPF's, which Mono lacks.
			Type listenerType = System.Reflection.Assembly.Load("DevExpress.CodeRush.VSIntelliRush").GetType("DevExpress.CodeRush.VSIntelliRush.IntelliRushOleCommandListener");
			var catalog = new TypeCatalog(typeof(ExecuteCommandHandler), typeof(DefaultOleCommandListenerChain), listenerType);
			using (var container = new CompositionContainer(catalog)) {
				container.ComposeExportedValue(activeContext.Object);
				container.ComposeExportedValue(completion.Object);
				container.ComposeExportedValue(new Mock<IIntelliRushOptionsContainer>().Object);
				IOleCommandListener listener = container.GetExportedValues<IOleCommandListener>().Single();
				var commands = new List<string>();
				container.GetExportedValue<IExecuteCommandHandler>().ExecuteCommand += (sender, e) => {
					commands.Add(e.Command + " " + e.TypedString);
					e.Handled = true;
				};
				bool Type(char ch) {
					object varIn = (ushort)ch, varOut = null;
					return listener.Execute(VSConstants.VSStd2K, (uint)VSConstants.VSStd2KCmdID.TYPECHAR, 0, ref varIn, ref varOut);
				}
				bool Command(VSConstants.VSStd2KCmdID id) {
					object varIn = null, varOut = null;
					return listener.Execute(VSConstants.VSStd2K, (uint)id, 0, ref varIn, ref varOut);
				}

				Assert.True(listener.IsKnownCmdGroup(VSConstants.VSStd2K));
				Assert.True(Type('.'));
				Assert.False(Type('a'));
				Assert.True(Command(VSConstants.VSStd2KCmdID.RETURN));
				Assert.True(Type('('));
				// In Visual Basic a '(' after a generic entry opens its type arguments: no commit.
				language = "Visual Basic";
				Assert.False(Type('('));
				language = "C#";
				// A space typed at the start of an argument doesn't commit; elsewhere it does.
				Assert.False(Type(' '));
				selection = new TextSpan(Code.IndexOf("x)") + 1, 0);
				Assert.True(Type(' '));
				Assert.Equal(new[] { "CommitCompletion .", "CommitCompletion ", "CommitCompletion (", "CommitCompletion  " }, commands);
			}
		}

		delegate void IsCommitCharacterCallback(char ch, out bool isSeparator, out bool needCommit);
	}
}
