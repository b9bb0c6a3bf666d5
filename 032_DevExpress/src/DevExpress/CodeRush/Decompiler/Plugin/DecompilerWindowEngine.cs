using System.ComponentModel.Composition;
using System.Threading;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Workspaces.Formatting;
using DevExpress.CodeAnalysis.XmlDocumentation;
using DevExpress.CodeRush.Decompiler.Service;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.VisualStudio.ToolWindows;
using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeRush.Decompiler.Plugin {
    [Export(typeof(IDecompilerWindowEngine))]
    public class DecompilerWindowEngine: IDecompilerWindowEngine {

        // Members
        static DecompilerWindowEngine instance;
        DecompilerToolWindow toolWindow;

        // Constructors
        [ImportingConstructor]
        public DecompilerWindowEngine() {
            // Captures the constructing thread's context; without one, a plain
            // SynchronizationContext is used, whose Send runs the delegate on the calling thread.
            SynchronizationContext = SynchronizationContext.Current;
            if(SynchronizationContext == null){
                SynchronizationContext = new SynchronizationContext();
            }
        }

        // Imports
        [Import]
        public IActiveContextServices ContextServices { get; set; }
        [Import]
        public IOptionsStorageService OptionsService { get; set; }
        [Import]
        public IWorkspaceServices WorkspaceServices { get; set; }
        [Import]
        public IXmlDocumentationService XmlDocumentationService { get; set; }
        [Import]
        public IFontAndColorServices FontsAndColorsServices { get; set; }
        [Import]
        public IFormattingOptionsService FormattingOptionsService { get; set; }
        [Import]
        public IPackageToolWindowService ToolWindows { get; set; }
        public SynchronizationContext SynchronizationContext { get; set; }

        private void CreateAndShowToolWindowIfNeeded() {
            // With no tool-window service, nothing is shown and toolWindow keeps its earlier
            // value.
            if(ToolWindows == null) return;
            // Instance(this) refreshes the window's services before the host shows it.
            toolWindow = ToolWindows.ShowToolWindow<DecompilerToolWindow>(DecompilerToolWindow.Instance(this));
        }

        private void InitializeToolWindowContent() {
            // Obtaining the window creates it if needed and copies this engine's services into it
            // before Start reattaches handlers.
            toolWindow = DecompilerToolWindow.Instance(this);
            if(toolWindow == null) return;
            toolWindow.Start();
        }

        private void ShutdownToolWindowContent() {
            if(toolWindow == null) return;
            toolWindow.Shutdown();
        }

        public void Start() {
            instance = this;
            InitializeToolWindowContent();
        }

        public void Stop() {
            ShutdownToolWindowContent();
            instance = null;
        }

        public void ShowDecompilerWindow() {
            // Send blocks the caller until the window has been created and shown.
            SynchronizationContext.Send(s => {
                CreateAndShowToolWindowIfNeeded();
            }, null);
        }
    }
}
