using System;
using System.Collections.Generic;
using DevExpress.CodeRush.TextEditor.Events;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>
	/// The documents open in the editor: each is registered when first opened and unregistered when
	/// closed, and any change of an open document's buffer is raised here too (the sender is the buffer).
	/// </summary>
	public interface ITextDocumentServices {
		event EventHandler<TextDocumentEventArgs> TextDocumentRegistered;
		event EventHandler<TextDocumentEventArgs> TextDocumentUnregistered;
		event EventHandler<TextBufferChangedEventArgs> TextBufferChanged;
		ITextDocument ActiveTextDocument { get; }
		IEnumerable<ITextDocument> GetAllOpenedDocuments();
		ITextDocument FindDocument(string filePath);
		ITextDocument GetTextDocument(ITextBuffer textBuffer);
		ITextDocument Open(string filePath);
		string GetDocumentText(string filePath);
	}
}
