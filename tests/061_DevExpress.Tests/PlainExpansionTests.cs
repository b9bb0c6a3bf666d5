using System;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.CodeRush.Intellisense;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Moq;
using Xunit;
using VsTextSpan = Microsoft.VisualStudio.TextManager.Interop.TextSpan;
using IParameter = DevExpress.CodeRush.Intellisense.IParameter;

namespace DevExpress.CodeRush.VSIntelliRush.Tests {
	public class PlainExpansionTests {
		static Mock<IParameter> Parameter(string name, bool optional = false) {
			var parameter = new Mock<IParameter>();
			parameter.Setup(p => p.Name).Returns(name);
			parameter.Setup(p => p.IsOptional).Returns(optional);
			return parameter;
		}

		[Fact]
		public void OutsideTheEditorAPickedMethodIsWrittenOverTheTypedNameWithItsRequiredArguments() {
			// "Ad" typed on the second line, the IDE's list open over it.
			var buffer = new EditorTextModel.TextBuffer("int x;\nlist.Ad");
			ITextSnapshot snapshot = buffer.CurrentSnapshot;
			var textView = new Mock<ITextView>();
			textView.Setup(v => v.TextSnapshot).Returns(snapshot);
			var completionSet = new CompletionSet("All", "All", snapshot.CreateTrackingSpan(12, 2, SpanTrackingMode.EdgeInclusive), new Completion[0], new Completion[0]);
			var ideSession = new Mock<ICompletionSession>();
			ideSession.Setup(s => s.SelectedCompletionSet).Returns(completionSet);
			var stack = new Mock<IIntellisenseSessionStack>();
			stack.Setup(s => s.Sessions).Returns(new ReadOnlyObservableCollection<IIntellisenseSession>(new ObservableCollection<IIntellisenseSession> { ideSession.Object }));
			var stacks = new Mock<IIntellisenseSessionStackMapService>();
			stacks.Setup(s => s.GetStackForTextView(textView.Object)).Returns(stack.Object);
			string snippet = null;
			VsTextSpan position = default(VsTextSpan);
			var client = new Mock<IIntelliRushExpansionClient>();
			client.Setup(c => c.InsertAnyExpansion(It.IsAny<string>(), It.IsAny<VsTextSpan>())).Callback<string, VsTextSpan>((s, p) => { snippet = s; position = p; }).Returns(true);
			var method = new Mock<IMethod>();
			method.Setup(m => m.Name).Returns("Add");
			method.Setup(m => m.Parameters).Returns(new[] { Parameter("key").Object, Parameter("value").Object, Parameter("replace", true).Object, Parameter("after").Object });

			// The service the presenter's provider creates for a view outside the editor (an immediate window's).
			Type serviceType = typeof(IIntelliRushExpansionClient).Assembly.GetType("DevExpress.CodeRush.VSIntelliRush.NoEditorExpansionService");
			var service = (IExpansionService)Activator.CreateInstance(serviceType, Mock.Of<DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionSession>(), client.Object, textView.Object, stacks.Object);
			service.CommitExpansion(new CommitExpansionArgs { Method = method.Object, CommittedCharacter = ";", InsertCharacter = true });

			// Over "Ad": the call with the arguments up to the first optional one, the typed ';' after it, the caret at the end.
			Assert.Equal(new[] { 1, 5, 1, 7 }, new[] { position.iStartLine, position.iStartIndex, position.iEndLine, position.iEndIndex });
			Assert.Contains("<![CDATA[Add($selected$key, value);$end$]]>", snippet);
		}
	}
}
