/*
 * Resolves editor objects from a host TextView: its WPF text view comes through the editor
 * adapters factory, and the ITextDocument behind a view or buffer comes through the text document
 * factory. Each lookup returns null when its input or the service it needs is missing.
 */
using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;

namespace DevExpress.ZenmeRix.MefComponents.Helpers {
	class TextViewHelper {
		public ITextView GetTextView(TextView textView) {
			if(textView == null) return null;
			IVsEditorAdaptersFactoryService factory = VisualStudioServices.VsEditorAdaptersFactoryService;
			if(factory != null) return factory.GetWpfTextView(textView.VsTextView);
			return null;
		}
		public ITextDocument GetTextDocument(ITextBuffer buffer) {
			if(buffer == null) return null;
			ITextDocumentFactoryService textDocumentFactory = VisualStudioServices.VsTextDocumentFactoryService;
			if(textDocumentFactory == null) return null;
			ITextDocument textDocument;
			return textDocumentFactory.TryGetTextDocument(buffer, out textDocument) ? textDocument : null;
		}
		public ITextDocument GetTextDocument(ITextView textView) {
			if(textView == null) return null;
			return GetTextDocument(textView.TextBuffer);
		}
		public static TextViewHelper Instance {
			// Creates a new instance on every access; the helper holds no fields, so any instance
			// behaves the same.
			get { return new TextViewHelper();	}
		}
	}
}
