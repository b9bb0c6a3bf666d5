using System;
using System.Collections.Generic;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>
	/// The adornment layers of each view (the IDE integration makes them), and the request to decorate
	/// the spans of a document that its views are about to show.
	/// </summary>
	public interface ITextViewAdornmentServices {
		event EventHandler<DecorateTextDocumentAsyncEventArgs> DecorateTextDocumentAsync;
		IAdornmentVisualizer GetAdornmentsVisualizer(ITextView textView, string name);
		IAdornmentsHolder GetAdornmentsHolder(ITextView textView, string name);
		IEnumerable<TextViewAdornment> GetAllAdornments(ITextView textView);
		TextViewAdornmentMap GetAdornmentsMap(ITextView textView);
	}
}
