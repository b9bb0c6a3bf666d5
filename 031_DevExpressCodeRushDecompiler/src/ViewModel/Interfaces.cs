/*
 * Event argument types through which a view model asks its host for a service. The raiser creates
 * an instance, handlers fill in the property, and the raiser reads it back, as CodeViewModel does
 * for syntax option services.
 */
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.XmlDocumentation;
using DevExpress.CodeRush.Platform.Options;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.ViewModel
{
    public class RequestSyntaxViewOptionServicesEventArgs
    {
        public ISyntaxViewOptionServices OptionsServices { get; set; }
    }
    public class RequestWorkspaceServiceEventArgs
    {
        public IWorkspaceServices WorkspaceService { get; set; }
    }
    public class RequestActiveContextEventArgs
    {
        public Document Document { get; set; }
        public Project Project => Document?.Project;
        Solution solution;
        public Solution Solution
        {
            // Falls back to the document's project's solution and caches it on first read. An
            // explicitly set value takes precedence. A null fallback, which happens when there is
            // no document, is computed again on the next read.
            get => solution ?? (solution = Project?.Solution);
            set => solution = value;
        }
    }
    public class RequestOptionServiceEventArgs
    {
        public IOptionsStorageService OptionService { get; set; }
    }
    public class RequestXmlDocumentationServiceEventArgs
    {
        public IXmlDocumentationService XmlDocumentationService { get; set; }
    }
}
