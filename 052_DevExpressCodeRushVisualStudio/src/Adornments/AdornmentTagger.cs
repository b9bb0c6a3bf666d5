/*
 * Turns editor tag requests into adornment decoration requests instead of producing tags. GetTags
 * converts each requested snapshot span to a position-and-length TextSpan, resolves the CodeRush
 * document for the buffer, and hands both to TextViewAdornmentService. It always returns an empty
 * tag list. The CodeRush document is found through the Visual Studio text document in the buffer's
 * properties and its file path, and is cached once found. DoTagsChanged makes the editor ask for
 * tags again, which starts another decoration request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;
using ITextBuffer = Microsoft.VisualStudio.Text.ITextBuffer;
using ITextDocument = DevExpress.CodeRush.TextEditor.ITextDocument;

namespace DevExpress.CodeRush.VisualStudio.Adornments {
	class AdornmentTagger : ITagger<TextMarkerTag> {
		private ITextBuffer buffer;
		private TextViewAdornmentService adornmentServices;
		private ITextDocumentServices documentService;
		private ITextDocument textDocument;
		public AdornmentTagger(ITextBuffer buffer, ITextViewAdornmentServices adornmentServices, ITextDocumentServices documentService) {
			// The cast yields null when the imported service is some other implementation, and
			// DecorateTextDocument then skips decoration.
			this.adornmentServices = adornmentServices as TextViewAdornmentService;
			
			this.buffer = buffer;
			this.documentService = documentService;
		}
		public event EventHandler<SnapshotSpanEventArgs> TagsChanged;
		public void DoTagsChanged() {
			// Reports the whole current snapshot as changed.
			if(TagsChanged != null)
				TagsChanged(this, new SnapshotSpanEventArgs(new SnapshotSpan(buffer.CurrentSnapshot, 0, buffer.CurrentSnapshot.Length)));
		}
		public IEnumerable<ITagSpan<TextMarkerTag>> GetTags(NormalizedSnapshotSpanCollection spans) {
			List<TextSpan> textSpans = new List<TextSpan>();
			foreach (SnapshotSpan snapshotSpan in spans) {
				TextSpan textSpan = new TextSpan(snapshotSpan.Start, snapshotSpan.Length);
				textSpans.Add(textSpan);
			}
			ITextDocument textDoc = GetTextDocument();
			DecorateTextDocument(textSpans.AsReadOnly(), textDoc);
			return Enumerable.Empty<ITagSpan<TextMarkerTag>>();
		}
		private ITextDocument GetTextDocument() {
			// A failed lookup leaves the cache null, so the lookup is retried on each later
			// GetTags call until a document is found.
			if(textDocument != null)
				return textDocument;
			Microsoft.VisualStudio.Text.ITextDocument vsTextDoc = TextDocument;
			if(vsTextDoc != null)
				textDocument = documentService.FindDocument(vsTextDoc.FilePath);
			return textDocument;
		}
		private Microsoft.VisualStudio.Text.ITextDocument TextDocument {
			get {
				Microsoft.VisualStudio.Text.ITextDocument result;
				// Buffers with no Visual Studio text document in their properties give null here,
				// and GetTextDocument then returns null.
				if(buffer.Properties.TryGetProperty<Microsoft.VisualStudio.Text.ITextDocument>(typeof(Microsoft.VisualStudio.Text.ITextDocument), out result))
					return result;
				return null;
			}
		}
		private void DecorateTextDocument(IReadOnlyList<TextSpan> spans, ITextDocument textDocument) {
			if(adornmentServices != null && textDocument != null)
				adornmentServices.DoDecorateTextDocument(spans, textDocument);
		}
	}
}
