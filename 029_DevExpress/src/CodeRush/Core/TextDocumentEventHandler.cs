using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Represents the event handler of an event that returns a TextDocument object as a parameter of the event.
	/// </summary>
	public delegate void TextDocumentEventHandler(TextDocumentEventArgs ea);
}
