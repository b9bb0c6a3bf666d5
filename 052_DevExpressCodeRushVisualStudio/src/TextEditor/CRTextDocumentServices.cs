using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.TextEditor.Events;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>
	/// The documents open in the editor: a document is registered when the first view of its buffer is attached and
	/// unregistered when its last view is detached (its buffer's wrapper is then let go). Changes of the buffers of
	/// the engine's documents are raised here after the buffer's own subscribers have them.
	/// </summary>
	[Export(typeof(ITextDocumentServices))]
	[Export(typeof(IStartable))]
	class CRTextDocumentServices : ITextDocumentServices, IStartable {
		readonly List<CRTextDocument> documents = new List<CRTextDocument>();

		public static CRTextDocumentServices Instance { get; private set; }

		[Import]
		internal ITextViewServices TextViewServices { get; set; }

		public int Order => 26;

		public void Start() {
			Instance = this;
			if (TextViewServices == null)
				return;
			TextViewServices.ViewAttached += ehViewAttached;
			TextViewServices.ViewDetached += ehViewDetached;
		}
		public void Stop() {
			if (TextViewServices != null) {
				TextViewServices.ViewAttached -= ehViewAttached;
				TextViewServices.ViewDetached -= ehViewDetached;
			}
			if (Instance == this)
				Instance = null;
		}

		void ehViewAttached(object sender, TextViewEventArgs e) {
			try {
				Microsoft.VisualStudio.Text.ITextBuffer buffer = VSServices.Instance?.GetWpfTextView(e.View)?.TextBuffer;
				CRTextDocument document = buffer.ToCRTextDocument() as CRTextDocument;
				if (document != null)
					RegisterView(document, e.View);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		void ehViewDetached(object sender, TextViewEventArgs e) {
			try {
				CRTextDocument document = documents.FirstOrDefault(d => d.VisualStudioViews.Contains(e.View));
				if (document != null)
					UnregisterView(document, e.View);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		internal void RegisterView(CRTextDocument document, IVsTextView view) {
			if (view != null)
				document.RegisterView(view);
			if (documents.Contains(document))
				return;
			documents.Add(document);
			TextDocumentRegistered?.Invoke(this, new TextDocumentEventArgs(document));
		}
		internal void UnregisterView(CRTextDocument document, IVsTextView view) {
			document.UnregisterView(view);
			if (document.VisualStudioViews.Any() || !documents.Remove(document))
				return;
			TextDocumentUnregistered?.Invoke(this, new TextDocumentEventArgs(document));
			Microsoft.VisualStudio.Text.ITextBuffer buffer = document.VisualStudioTextDocument.TextBuffer;
			(buffer?.ToCRTextBuffer() as CRTextBuffer)?.Unregister();
			buffer?.Properties.RemoveProperty(CRTextDocument.PropertyName);
		}

		internal void OnTextBufferChanged(CRTextBuffer textBuffer, TextBufferChangedEventArgs args) {
			if (documents.Any(d => d.VisualStudioTextDocument.TextBuffer == textBuffer.VisualStudioTextBuffer))
				TextBufferChanged?.Invoke(textBuffer, args);
		}

		public event EventHandler<TextDocumentEventArgs> TextDocumentRegistered;
		public event EventHandler<TextDocumentEventArgs> TextDocumentUnregistered;
		public event EventHandler<TextBufferChangedEventArgs> TextBufferChanged;

		public ITextDocument ActiveTextDocument => VSServices.Instance?.GetActiveTextDocument()?.TextBuffer.ToCRTextDocument();

		public IEnumerable<ITextDocument> GetAllOpenedDocuments() {
			return documents.ToArray();
		}
		public ITextDocument FindDocument(string filePath) {
			if (string.IsNullOrEmpty(filePath))
				return null;
			return documents.FirstOrDefault(d => string.Equals(d.FilePath, filePath, StringComparison.OrdinalIgnoreCase));
		}
		public ITextDocument GetTextDocument(ITextBuffer textBuffer) {
			return textBuffer.ToVisualStudioTextBuffer().ToCRTextDocument();
		}
		/// <summary>Opens the file in the editor (when it isn't open yet) and returns its document.</summary>
		public ITextDocument Open(string filePath) {
			ITextDocument document = FindDocument(filePath);
			if (document != null)
				return document;
			if (VSServices.Instance == null || !VSServices.Instance.OpenCodeFile(filePath))
				return null;
			return FindDocument(filePath);
		}
		/// <summary>The text of an open document as it is in the editor, else the file's text on disk; null for no such file.</summary>
		public string GetDocumentText(string filePath) {
			ITextDocument document = FindDocument(filePath);
			if (document != null)
				return document.TextBuffer.GetText();
			return File.Exists(filePath) ? File.ReadAllText(filePath) : null;
		}
	}
}
