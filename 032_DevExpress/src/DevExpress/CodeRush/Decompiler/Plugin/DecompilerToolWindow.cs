using System.Runtime.InteropServices;
using System.Windows.Controls;
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Workspaces.Formatting;
using DevExpress.CodeAnalysis.XmlDocumentation;
using DevExpress.CodeRush.Decompiler.ViewModel;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.VisualStudio.ToolWindows;
using DevExpress.CodeRush.Wpf;
using Microsoft.VisualStudio.Imaging.Interop;

namespace DevExpress.CodeRush.Decompiler.Plugin {

    [Guid(DecompilerToolWindowGuid)]
    public class DecompilerToolWindow: DxToolWindow {
        // Guids
        public const string DecompilerToolWindowGuid = @"516D7541-D4D2-4026-8319-F6F08DDD02CD";
        /// <summary>
        /// Used as the window caption in Initialize.
        /// </summary>
        public const string Title = "Decompiler";

        /// <summary>
        /// These six references stay null until UpdateServices runs or the constructor copies them
        /// from a previous instance; only UIControl_RequestActiveContext guards against null, and
        /// the other handlers pass the value on unchanged.
        /// </summary>
        public IActiveContextServices ContextServices { get; private set; }
        public IOptionsStorageService OptionsService { get; private set; }
        public IWorkspaceServices WorkspaceServices { get; private set; }
        public IXmlDocumentationService XmlDocumentationService { get; private set; }
        public IFontAndColorServices FontsAndColorsServices { get; private set; }
        public IFormattingOptionsService FormattingOptionsService { get; private set; }

        public DecompilerToolWindow() {
            // The icon is given as an image moniker, a guid plus an id naming an image in the
            // Visual Studio image catalog.
            BitmapImageMoniker = new ImageMoniker {
                Guid = new System.Guid("ADFD49EF-8C62-4F2A-AE70-470B4E6DB29B"),
                Id = 1
            };
            // Carrying the services over lets a window created by the host answer requests before
            // UpdateServices reaches it; the next step then makes this window the shared instance.
            if(instance != null) {
                ContextServices = instance.ContextServices;
                OptionsService = instance.OptionsService;
                WorkspaceServices = instance.WorkspaceServices;
                XmlDocumentationService = instance.XmlDocumentationService;
                FontsAndColorsServices = instance.FontsAndColorsServices;
                FormattingOptionsService = instance.FormattingOptionsService;
            }
            instance = this;
        }

        /// <summary>
        /// Overwrites all six references, and Instance calls it on every call, so the shared window
        /// always holds the services of the engine that last asked for it.
        /// </summary>
        public void UpdateServices(DecompilerWindowEngine engine) {
            ContextServices = engine.ContextServices;
            OptionsService = engine.OptionsService;
            WorkspaceServices = engine.WorkspaceServices;
            XmlDocumentationService = engine.XmlDocumentationService;
            FontsAndColorsServices = engine.FontsAndColorsServices;
            FormattingOptionsService = engine.FormattingOptionsService;
        }

        /// <summary>
        /// Clears the shared reference when this window is finalized, unless a newer window has
        /// already replaced it.
        /// </summary>
        ~DecompilerToolWindow() {
            if(instance == this)
                instance = null;
        }

        /// <summary>
        /// Handlers are attached before RestoreState, so any request raised while state is restored
        /// is answered; AddControl receives the same control through the Control property.
        /// </summary>
        protected override void Initialize() {
            base.Initialize();
            Caption = Title;
            control = new DecompilerControl();
            control.UIControl.RequestActiveContext += UIControl_RequestActiveContext;
            control.UIControl.RequestOptionService += UIControl_RequestOptionService;
            control.UIControl.RequestSyntaxViewOptionServices += UIControl_RequestSyntaxViewOptionServices;
            control.UIControl.RequestWorkspaceService += UIControl_RequestWorkspaceServices;
            control.UIControl.RequestXmlDocumentationService += UIControl_RequestXmlDocumentationServices;
            control.UIControl.RestoreState();
            AddControl(Control);
        }

        private void UIControl_RequestWorkspaceServices(object sender, RequestWorkspaceServiceEventArgs e) {
            e.WorkspaceService = WorkspaceServices;
        }

        private void UIControl_RequestXmlDocumentationServices(object sender, RequestXmlDocumentationServiceEventArgs e) {
            e.XmlDocumentationService = XmlDocumentationService;
        }

        private void UIControl_RequestSyntaxViewOptionServices(object sender, RequestSyntaxViewOptionServicesEventArgs e) {
            // Builds a new SyntaxViewOptionServices on every request from the current font/colour
            // and formatting services.
            e.OptionsServices = new SyntaxViewOptionServices(FontsAndColorsServices, FormattingOptionsService);
        }

        private void UIControl_RequestOptionService(object sender, RequestOptionServiceEventArgs e) {
            e.OptionService = OptionsService;
        }

        private void UIControl_RequestActiveContext(object sender, RequestActiveContextEventArgs e) {
            // Document or Solution becomes null when its service, or the active workspace, is
            // missing.
            e.Document = ContextServices?.GetActiveDocument();
            e.Solution = WorkspaceServices?.GetActiveWorkspace()?.CurrentSolution;
        }

        /// <summary>
        /// Does nothing until Initialize has created the control. Removing each handler before
        /// adding it keeps it attached once, because removing an absent handler from an event is a
        /// no-op; the other three handlers are not reattached here.
        /// </summary>
        public void Start() {
            if(control == null || control.UIControl == null) return;
            control.UIControl.RequestWorkspaceService -= UIControl_RequestWorkspaceServices;
            control.UIControl.RequestWorkspaceService += UIControl_RequestWorkspaceServices;
            control.UIControl.RequestXmlDocumentationService -= UIControl_RequestXmlDocumentationServices;
            control.UIControl.RequestXmlDocumentationService += UIControl_RequestXmlDocumentationServices;
            control.UIControl.RestoreState();
        }

        /// <summary>
        /// Does nothing before Initialize; detaches all five handlers so the control stops reaching
        /// this window, then saves state.
        /// </summary>
        public void Shutdown() {
            if(control == null || control.UIControl == null) return;
            control.UIControl.RequestActiveContext -= UIControl_RequestActiveContext;
            control.UIControl.RequestOptionService -= UIControl_RequestOptionService;
            control.UIControl.RequestSyntaxViewOptionServices -= UIControl_RequestSyntaxViewOptionServices;
            control.UIControl.RequestWorkspaceService -= UIControl_RequestWorkspaceServices;
            control.UIControl.RequestXmlDocumentationService -= UIControl_RequestXmlDocumentationServices;
            control.UIControl.SaveState();
        }

        /// <summary>
        /// Null until Initialize has run.
        /// </summary>
        public UserControl Control {
            get {
                return control;
            }
        }

        /// <summary>
        /// On the first call the constructor already stores the new window in instance, so the
        /// assignment sets the same object; UpdateServices then fills in the engine's services
        /// before the window is returned.
        /// </summary>
        public static DecompilerToolWindow Instance(DecompilerWindowEngine engine) {
            instance = instance ?? new DecompilerToolWindow();
            instance.UpdateServices(engine);
            return instance;
        }

        private DecompilerControl control;

        /// <summary>
        /// Shared across the class; the finalizer clears it only when this object is the one being
        /// finalized.
        /// </summary>
        static DecompilerToolWindow instance;
    }
}
