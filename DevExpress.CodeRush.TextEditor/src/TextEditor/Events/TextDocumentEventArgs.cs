using System;

namespace DevExpress.CodeRush.TextEditor.Events {
	public class TextDocumentEventArgs : EventArgs {
		public TextDocumentEventArgs(ITextDocument textDocument) {
			TextDocument = textDocument;
		}
		public ITextDocument TextDocument { get; }
	}
}
