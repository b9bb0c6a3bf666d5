using DevExpress.CodeRush.TextEditor;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>
	/// The engine's buffers, documents and views over the IDE's editor: each is made once and kept in the property
	/// bag of the editor object it stands for.
	/// </summary>
	public static class CRTextEditorExtensions {
		public static ITextBuffer ToCRTextBuffer(this Microsoft.VisualStudio.Text.ITextBuffer textBuffer) {
			if (textBuffer == null)
				return null;
			return textBuffer.Properties.GetOrCreateSingletonProperty(CRTextBuffer.PropertyName, () => new CRTextBuffer(textBuffer));
		}

		public static Microsoft.VisualStudio.Text.ITextBuffer ToVisualStudioTextBuffer(this ITextBuffer textBuffer) {
			return (textBuffer as CRTextBuffer)?.VisualStudioTextBuffer;
		}

		/// <summary>
		/// The document of an editor buffer: the one registered for it, else one made over the editor's text document of
		/// the buffer (kept in the buffer's properties, or found by the IDE's document factory); null for a buffer
		/// that has none.
		/// </summary>
		public static ITextDocument ToCRTextDocument(this Microsoft.VisualStudio.Text.ITextBuffer textBuffer) {
			if (textBuffer == null)
				return null;
			CRTextDocument document;
			if (textBuffer.Properties.TryGetProperty(CRTextDocument.PropertyName, out document))
				return document;
			Microsoft.VisualStudio.Text.ITextDocument textDocument;
			if (!textBuffer.Properties.TryGetProperty(typeof(Microsoft.VisualStudio.Text.ITextDocument), out textDocument))
				textDocument = VSServices.Instance?.GetTextDocument(textBuffer);
			if (textDocument == null)
				return null;
			return textBuffer.Properties.GetOrCreateSingletonProperty(CRTextDocument.PropertyName, () => new CRTextDocument(textDocument));
		}

		/// <summary>The document over an editor's text document, made once and kept in the properties of its buffer.</summary>
		public static ITextDocument ToCRTextDocument(this Microsoft.VisualStudio.Text.ITextDocument textDocument) {
			if (textDocument == null)
				return null;
			return textDocument.TextBuffer.Properties.GetOrCreateSingletonProperty(CRTextDocument.PropertyName, () => new CRTextDocument(textDocument));
		}

		/// <summary>The engine's view of an editor view, once the view is attached (null before).</summary>
		public static CRTextView ToCRTextView(this Microsoft.VisualStudio.Text.Editor.ITextView textView) {
			TextViewObjects objects;
			if (textView == null || !textView.Properties.TryGetProperty(TextViewObjects.PropertyName, out objects))
				return null;
			return objects.CRTextView;
		}
	}
}
