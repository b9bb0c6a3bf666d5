using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Templates {
	/// <summary>Where a template expands: a position in an editor's buffer, with its view.</summary>
	public interface IExpansionContext {
		ITextView TextView { get; }
		ITextBuffer TextBuffer { get; }
		/// <summary>The position the template's text goes to.</summary>
		int Position { get; }
		/// <summary>Deletes <paramref name="count"/> characters before the position (the position moves left with them).</summary>
		void DeleteLeft(int count);
	}

	/// <summary>An expansion at a position of the active document's buffer.</summary>
	public class DefaultExpansionContext : IExpansionContext {
		public DefaultExpansionContext(ITextDocument document, ITextView textView, ITextBuffer textBuffer, SyntaxNodeFacts syntaxFacts, int position) {
			Document = document;
			TextView = textView;
			TextBuffer = textBuffer;
			SyntaxFacts = syntaxFacts;
			Position = position;
		}
		public ITextDocument Document { get; }
		public ITextView TextView { get; }
		public ITextBuffer TextBuffer { get; }
		/// <summary>The document's language facts.</summary>
		public SyntaxNodeFacts SyntaxFacts { get; }
		public int Position { get; private set; }
		public void DeleteLeft(int count) {
			if (count <= 0)
				return;
			TextBuffer.DeleteLeft(Position, count);
			Position -= count;
		}
	}
}
