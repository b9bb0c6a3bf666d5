using System.Collections.Generic;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.Adornments;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using EditorTextModel;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace DevExpress.CodeRush.VisualStudio.Tests {
	public class TextDocumentTests {
		const string FilePath = "/src/Customer.cs";

		static ITextDocument OpenDocument(string text) {
			var buffer = new TextBuffer(text);
			new TextDocument(FilePath, buffer);
			return buffer.ToCRTextDocument();
		}

		[Fact]
		public void ReportsItsTextAndItsChanges() {
			ITextDocument document = OpenDocument("class Customer {\r\n\tint id;\r\n}");
			ITextBuffer buffer = document.TextBuffer;
			Assert.Equal(FilePath, document.FilePath);
			Assert.Same(buffer, document.TextBuffer);
			Assert.Equal(3, buffer.LineCount);
			Assert.Equal("\tint id;", buffer.GetText(1));
			Assert.Equal(1, buffer.GetLineTextOffset(1));
			Assert.Equal(new LinePosition(1, 5), buffer.GetLinePositionFromPosition(23));

			var changes = new List<TextBufferChangedEventArgs>();
			buffer.Changed += (sender, e) => changes.Add(e);
			using (ITextEdit edit = buffer.CreateEdit("rename")) {
				edit.Replace(6, 8, "Client");
				edit.Replace(23, 2, "key");
				edit.Apply();
			}

			Assert.Equal("class Client {\r\n\tint key;\r\n}", buffer.GetText());
			TextBufferChangedEventArgs args = Assert.Single(changes);
			Assert.Equal("rename", args.EditTag);
			Assert.Equal(2, args.Changes.Count);
			Assert.Equal("Customer", args.Changes[0].OldText);
			Assert.Equal(new TextSpan(6, 6), args.Changes[0].NewSpan);
			Assert.Equal(new TextSpan(23, 2), args.Changes[1].OldSpan);
			Assert.Equal(new TextSpan(21, 3), args.Changes[1].NewSpan);
		}

		[Fact]
		public void AnEditPointPastTheLineEndPadsTheLineBeforeItInserts() {
			ITextBuffer buffer = OpenDocument("a = 1;\nb = 2;").TextBuffer;
			IEditPoint point = buffer.CreateEditPoint(0, 10);
			Assert.Equal(6, point.Position);
			point.Insert("// one");
			Assert.Equal("a = 1;    // one", buffer.GetText(0));
			IEditPoint second = buffer.CreateEditPoint(1, 0);
			buffer.Insert(0, "\n");
			Assert.Equal(18, second.Position);
		}

		[Fact]
		public void AnAdornmentSpanFollowsTheEditsOfItsBuffer() {
			ITextBuffer buffer = OpenDocument("int Sum(int a, int b) {\n\treturn a + b;\n}").TextBuffer;
			IAdornmentTextSpanBinding binding = new BindingManager().CreateCodeBinding(buffer,
				new LinePositionSpan(new LinePosition(1, 8), new LinePosition(1, 13)), TextSpanTrackingMode.EdgeExclusive);
			Assert.Equal(new TextSpan(32, 5), binding.TextSpan);

			buffer.Insert(0, "static ");
			Assert.Equal(new LinePositionSpan(new LinePosition(1, 8), new LinePosition(1, 13)), binding.TextLineSpan);
			buffer.Insert(39, "(");
			buffer.Insert(45, ")");

			Assert.Equal(new TextSpan(40, 5), binding.TextSpan);
			Assert.Equal(new TextSpan(40, 5), binding.PreviousTextSpan);
			Assert.Equal(1, binding.StartLine);

			buffer.Insert(43, " 2 *");
			Assert.Equal(new TextSpan(40, 9), binding.TextSpan);
			Assert.Equal("a + 2 * b", buffer.GetText(binding.TextSpan));
		}
	}
}
