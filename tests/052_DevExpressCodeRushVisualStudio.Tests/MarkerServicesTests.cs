using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Foundation.Markers;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.Markers;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.VisualStudio.Tests {
	/// <summary>The second engine's markers (052's MarkerServices as the composition joins it) over an editor's documents.</summary>
	public class MarkerServicesTests {
		class Change : ITextChange {
			public string OldText { get; set; }
			public TextSpan OldSpan { get; set; }
			public string NewText { get; set; }
			public TextSpan NewSpan { get; set; }
		}

		[Fact]
		public void MarkersFollowTheLinesAboveThem_AndAreCollectedLastFirst() {
			string text = "one\ntwo\nthree\nfour\n";
			var buffer = new Mock<ITextBuffer>();
			SourceText Source() => SourceText.From(text);
			buffer.Setup(b => b.LineCount).Returns(() => Source().Lines.Count);
			buffer.Setup(b => b.GetLinePositionFromPosition(It.IsAny<int>())).Returns<int>(p => Source().Lines.GetLinePosition(p));
			buffer.Setup(b => b.GetLineStartPosition(It.IsAny<int>())).Returns<int>(l => Source().Lines[l].Start);
			buffer.Setup(b => b.GetLineEndPosition(It.IsAny<int>())).Returns<int>(l => Source().Lines[l].End);
			var caret = new List<int>();
			var caretMock = new Mock<ITextCaret>();
			caretMock.Setup(c => c.MoveTo(It.IsAny<int>())).Callback<int>(caret.Add);
			var view = new Mock<ITextView>();
			view.Setup(v => v.TextBuffer).Returns(buffer.Object);
			view.Setup(v => v.Caret).Returns(caretMock.Object);
			view.Setup(v => v.Selection).Returns(new Mock<ITextSelection>().Object);
			var document = new Mock<ITextDocument>();
			document.Setup(d => d.FilePath).Returns("C:\\code\\a.cs");
			document.Setup(d => d.GetAllViews()).Returns(new[] { view.Object });
			var documents = new Mock<ITextDocumentServices>();
			documents.Setup(d => d.GetTextDocument(buffer.Object)).Returns(document.Object);
			documents.Setup(d => d.Open("C:\\code\\a.cs")).Returns(document.Object);

			var container = new CompositionContainer(new TypeCatalog(typeof(MarkerServices)));
			container.ComposeExportedValue(documents.Object);
			var markers = container.GetExportedValue<IMarkerServices>();
			var engine = container.GetExportedValue<IMarkerEngine>();
			container.GetExportedValue<IStartable>().Start();
			void Insert(int position, string inserted) {
				text = text.Insert(position, inserted);
				var change = new Change { OldText = "", OldSpan = new TextSpan(position, 0), NewText = inserted, NewSpan = new TextSpan(position, inserted.Length) };
				documents.Raise(d => d.TextBufferChanged += null, buffer.Object, new TextBufferChangedEventArgs(null, new[] { change }));
			}

			markers.Drop(new TransientMarker("C:\\code\\a.cs", new LinePosition(1, 1), false));
			markers.Drop(new TransientMarker("C:\\code\\a.cs", new LinePosition(3, 2), false));
			// Two lines inserted above both: they move down; text inserted before the second on its line moves it along.
			Insert(0, "zero\nhalf\n");
			Insert(text.IndexOf("four"), "++");
			// While suppressed (an embedding's own changes), nothing moves.
			engine.SuppressProcessTextChanging();
			Insert(0, "x\n");
			engine.RestoreProcessTextChanging();
			text = text.Substring(2);

			markers.Collect();
			Assert.Equal(new[] { text.IndexOf("four") + 2 }, caret);
			markers.Collect();
			Assert.Equal(text.IndexOf("two") + 1, caret[1]);
			markers.Collect();
			Assert.Equal(2, caret.Count);
		}
	}
}
