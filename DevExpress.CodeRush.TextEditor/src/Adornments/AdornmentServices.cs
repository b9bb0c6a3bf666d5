using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.TextEditor.Events;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>
	/// Keeps one adornment host for each open document (made on first request, dropped with its
	/// adornments when the document closes), shows a document's adornments in each view that opens
	/// on it, and takes them out of views that close. While started it is the static Instance the
	/// document extensions (GetAdornmentHost, AddEditorAdornment, ...) go through.
	/// </summary>
	[Export(typeof(IAdornmentServices))]
	[Export(typeof(IStartable))]
	public class AdornmentServices : IAdornmentServices, IStartable {
		readonly Dictionary<ITextDocument, DocumentAdornmentHost> hosts = new Dictionary<ITextDocument, DocumentAdornmentHost>();
		readonly ICollisionDetector[] collisionDetectors = {
			new ReserveSpaceCollisionDetector(),
			new EditorTextCollisionDetector(false),
			new EditorTextCollisionDetector(true)
		};

		public static AdornmentServices Instance { get; private set; }

		[Import(AllowDefault = true)]
		public IBindingManager BindingManager { get; set; }
		[Import(AllowDefault = true)]
		public ITextViewAdornmentServices TextViewAdornmentServices { get; set; }
		[Import(AllowDefault = true)]
		public ITextViewServices TextViewServices { get; set; }
		[Import(AllowDefault = true)]
		public ITextDocumentServices TextDocumentServices { get; set; }

		public IReadOnlyList<ICollisionDetector> CollisionDetectors => collisionDetectors;
		public int Order => 20;

		public void Start() {
			Instance = this;
			if (TextViewServices != null) {
				TextViewServices.TextViewRegistered += TextViewServices_TextViewRegistered;
				TextViewServices.TextViewUnregistered += TextViewServices_TextViewUnregistered;
			}
			if (TextDocumentServices != null)
				TextDocumentServices.TextDocumentUnregistered += TextDocumentServices_TextDocumentUnregistered;
		}
		public void Stop() {
			if (TextViewServices != null) {
				TextViewServices.TextViewRegistered -= TextViewServices_TextViewRegistered;
				TextViewServices.TextViewUnregistered -= TextViewServices_TextViewUnregistered;
			}
			if (TextDocumentServices != null)
				TextDocumentServices.TextDocumentUnregistered -= TextDocumentServices_TextDocumentUnregistered;
			foreach (DocumentAdornmentHost host in hosts.Values.ToArray())
				host.RemoveAll();
			hosts.Clear();
			if (Instance == this)
				Instance = null;
		}

		/// <summary>The document's host; null for no document, or while no binding manager is there to bind spans.</summary>
		public IDocumentAdornmentHost GetAdornmentHost(ITextDocument document) {
			if (document == null || BindingManager == null)
				return null;
			DocumentAdornmentHost host;
			if (!hosts.TryGetValue(document, out host))
				hosts[document] = host = new DocumentAdornmentHost(this, document);
			return host;
		}
		public void RemoveDocumentAdornment(DocumentAdornment adornment) {
			adornment?.Remove();
		}
		public void RemoveDocumentAdornments(string feature) {
			foreach (DocumentAdornmentHost host in hosts.Values.ToArray())
				host.RemoveFeatureAdornments(feature);
		}

		void TextViewServices_TextViewRegistered(object sender, TextViewEventArgs e) {
			try {
				DocumentAdornmentHost host;
				ITextDocument document = e.TextView?.TextDocument;
				if (document != null && hosts.TryGetValue(document, out host))
					host.AddToView(e.TextView);
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		void TextViewServices_TextViewUnregistered(object sender, TextViewEventArgs e) {
			try {
				foreach (DocumentAdornmentHost host in hosts.Values.ToArray())
					host.RemoveFromView(e.TextView);
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		void TextDocumentServices_TextDocumentUnregistered(object sender, TextDocumentEventArgs e) {
			DocumentAdornmentHost host;
			if (e.TextDocument == null || !hosts.TryGetValue(e.TextDocument, out host))
				return;
			hosts.Remove(e.TextDocument);
			host.RemoveAll();
		}
	}
}
