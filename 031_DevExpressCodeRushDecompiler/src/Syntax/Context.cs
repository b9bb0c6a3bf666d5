/*
 * Holds the workspace and asynchronous session fixed at construction, either of which may be null,
 * plus an XML documentation service that can be set later.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax {
    using Microsoft.CodeAnalysis;
    using DevExpress.CodeRush.Wpf;
    using DevExpress.CodeAnalysis.XmlDocumentation;

    public class Context {
        Workspace workspace;
        IAsyncSession session;

        public Context(Workspace workspace = null, IAsyncSession session = null) {
            this.workspace = workspace;
            this.session = session;
        }

        public IXmlDocumentationService XmlDocumentationService { get; set; }
        public Workspace Workspace => workspace;
        public IAsyncSession Session => session;
    }
}
