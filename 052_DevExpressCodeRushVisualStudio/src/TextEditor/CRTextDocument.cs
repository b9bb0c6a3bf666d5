/*
 * Wraps a Visual Studio text document so CodeRush can work with it through its own text editor
 * interfaces and through Roslyn code analysis. It keeps a list of native text views registered
 * against the document, and GetAllViews maps each one to its CodeRush view through the text view
 * services. Lookups for the project, the Roslyn document, related documents and the DTE document
 * all go through VSServices.Instance, passing the wrapped document. Several of these lookups
 * return null when the service or its result is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
    class CRTextDocument : DevExpress.CodeRush.TextEditor.ITextDocument, ICodeAnalysisDocumentProvider {
        public const string PropertyName = "CRTextDocument";

        private Microsoft.VisualStudio.Text.ITextDocument textDocument;
        /// <summary>
        /// Holds the native views in registration order; RegisterView keeps each view in the list
        /// at most once.
        /// </summary>
        private List<IVsTextView> views;

        public CRTextDocument(Microsoft.VisualStudio.Text.ITextDocument textDocument) : base() {
            views = new List<IVsTextView>();
            this.textDocument = textDocument;
        }
        public IProject GetProject() {
            Project project = VSServices.Instance.GetProjectForDocument(textDocument);
            if (project == null)
                return null;
            return CRProjectFactory.CreateProject(project);
        }
        /// <summary>
        /// Runs lazily, so view objects are looked up when the caller enumerates, and views with no
        /// view objects are skipped.
        /// </summary>
        public IEnumerable<ITextView> GetAllViews() {
            foreach(IVsTextView textView in views) {
                ITextViewObjects viewObjects = CRTextDocumentServices.Instance.TextViewServices.GetTextViewObjects(textView);
                if(viewObjects != null)
                    yield return viewObjects.TextView;
            }
        }
        public Document GetDocument() {
            return VSServices.Instance?.GetCodeAnalysisDocument(textDocument);
        }
        /// <summary>
        /// Never returns null: when the service is absent or returns null, the result is an empty
        /// read-only list.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<Document> GetRelatedDocuments() {
            List<Document> documents = new List<Document>();
            IEnumerable<Document> values = VSServices.Instance?.GetRelatedDocuments(textDocument);
            if(values != null)
                documents.AddRange(values);
            return documents.AsReadOnly();
        }
        /// <summary>
        /// Returns null when no Roslyn document exists; otherwise the feature comes from the
        /// document's language.
        /// </summary>
        public SyntaxNodeFacts GetSyntaxNodeFacts() {
            Document document = GetDocument();
            if(document == null)
                return null;
            return document.GetLanguageSync().GetFeature<SyntaxNodeFacts>();
        }
        public EnvDTE.Document GetDteDocument() {
            return VSServices.Instance?.GetDteDocument(textDocument);
        }
        /// <summary>
        /// A second registration of the same view is ignored, so GetAllViews yields each view once.
        /// </summary>
        public void RegisterView(IVsTextView view) {
            if(views.Contains(view))
                return;
            views.Add(view);
        }
        public void UnregisterView(IVsTextView view) {
            if(!views.Contains(view))
                return;
            views.Remove(view);
        }
        /// <summary>
        /// Skips saving when the document has no text buffer, and logs any exception instead of
        /// letting it reach the caller.
        /// </summary>
        public void Save() {
            try {
                if(textDocument.TextBuffer != null)
                    textDocument?.Save();
            }
            catch(Exception ex) {
                DevExpress.CodeRush.Platform.Diagnostics.Log.SendException(ex);
            }
        }
        public string FilePath { get { return textDocument.FilePath; } }		
        /// <summary>
        /// Converts the underlying buffer on every get instead of caching a wrapper.
        /// </summary>
        public ITextBuffer TextBuffer {
            get {
                return VisualStudioTextDocument.TextBuffer.ToCRTextBuffer();
            }
        }
        public Microsoft.VisualStudio.Text.ITextDocument VisualStudioTextDocument { get { return textDocument; } }
        public IEnumerable<IVsTextView> VisualStudioViews { get { return views; } }
    }
}
