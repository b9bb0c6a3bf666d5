/*
 * Carries the TextDocument an event concerns. ClearValues and SetValues reset or replace it on an
 * existing instance, and ToString prints the document or a fixed message when none is assigned.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class TextDocumentEventArgs : EventArgs
	{
		TextDocument _TextDocument;

		public TextDocumentEventArgs()
			: base()
		{ ClearValues(); }

		public TextDocumentEventArgs(TextDocument textDocument)
			: base()
		{ SetValues(textDocument); }

		internal void SetValues(TextDocument textDocument)
		{ _TextDocument = textDocument; }

		protected internal void ClearValues()
		{ _TextDocument = null; }

		public override string ToString()
		{
			if (_TextDocument != null)
				return _TextDocument.ToString();
			return "TextDocument is not assigned";
		}

		public TextDocument TextDocument
		{ get { return _TextDocument; } }
	}
}
