using System;
using System.Collections.Generic;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>Spans of a document its views are about to show, for features to adorn through the document's host.</summary>
	public class DecorateTextDocumentAsyncEventArgs : EventArgs {
		public DecorateTextDocumentAsyncEventArgs(IReadOnlyList<TextSpan> spans, ITextDocument document) {
			Spans = spans;
			Document = document;
		}
		public IReadOnlyList<TextSpan> Spans { get; }
		public ITextDocument Document { get; }
		public IDocumentAdornmentHost AdornmentHost => Document?.GetAdornmentHost();
	}
}
