/*
 * Hosts the coverage view in a tool window, links its view model to the continuous testing engine
 * reached through the static CodeCoverageWindowEngine.Instance, and shows a one-time editor hint.
 * The constructor publishes itself as the static Instance. Initialize then creates the view, calls
 * Start, adds the control and builds the NotificationManager. Start initializes the view model
 * only when the view's DataContext is a CodeCoverageViewModel and the engine singleton and its
 * testing engine exist. Shutdown closes that view model, LocateActive forwards a method to it, and
 * Ctrl+F moves focus to the view's search control.
 */
namespace DevExpress.CodeRush.VSContinuousTesting.CodeCoverage {
    using System.Runtime.InteropServices;
    using System.Windows.Controls;
    using DevExpress.CodeRush.ContinuousTesting.Core;
    using DevExpress.CodeRush.Foundation.Actions;
    using DevExpress.CodeRush.VisualStudio.ToolWindows;
    using DevExpress.CodeRush.ContinuousTesting.UI.View;
    using Microsoft.VisualStudio.Imaging.Interop;

    [Guid(CoverageToolWindowGuid)]
    public class CodeCoverageToolWindow : DxToolWindow, ICodeCoverageToolWindow {
        public const string CoverageToolWindowGuid = "092D4087-B654-4DB0-9D5A-28643E42FF55";
        public const string Title = "Code Coverage";

        internal CodeCoverageView Control { get; private set; }

        public static CodeCoverageToolWindow Instance { get; set; }

        public CodeCoverageToolWindow()
            : base() {
            // Each new window overwrites Instance; the engine passes it to ShowToolWindow and
            // calls Start on it from InitializeToolWindowContent.
            Instance = this;

            BitmapImageMoniker = new ImageMoniker() { Guid = new System.Guid("D335E4AB-2B44-4D37-9C41-6F23B2E2FCA4"), Id = 1 };
        }

        CodeCoverageView control;
        NotificationManager notificationManager;

        protected override void Initialize() {
            base.Initialize();

            Caption = Title;

            control = new CodeCoverageView();

            Control = control;

            // Start must follow the assignment of Control, because it returns early while Control
            // is null.
            Start();

            AddControl(Control);

            CodeCoverageWindowEngine window = CodeCoverageWindowEngine.Instance;
            // Instance is null until the engine's Start runs, and then no hint notification is
            // created.
            if (window == null)
                return;
            IContinuousTestingEngine engine = window.ContinuousTestingEngine;
            if (engine == null)
                return;
            // Options is null when options storage is missing, and the hint is then suppressed.
            var showHint = engine.Options != null && engine.Options.ShowWindowHint;
            // The first callback runs the "ShowTestRunner" action if one is registered. The second
            // turns the hint option off so the hint is not offered again.
            notificationManager = new NotificationManager(window.Dispatcher, window.Notification, showHint,
                () => {
                    var action = engine.ActionServices?.Get("ShowTestRunner");
                    if (action != null)
                        action.DoExecute(new ActionExecuteInfo());
                }, 
                () => { engine.ShouldNotShowWindowHint(); } );

            // The notification is keyed by this window's own GUID.
            notificationManager.ShowNotification(new System.Guid(CoverageToolWindowGuid));
        }

        public void Start() {
            if (Control == null)
                return;
            // The view model comes from the view's DataContext; any other type makes Start do
            // nothing.
            var viewModel = Control.DataContext as DevExpress.CodeRush.ContinuousTesting.UI.ViewModel.CodeCoverageViewModel;
            if (viewModel == null)
                return;
            CodeCoverageWindowEngine window = CodeCoverageWindowEngine.Instance;
            if (window == null)
                return;
            IContinuousTestingEngine engine = window.ContinuousTestingEngine;
            if (engine != null)
                viewModel.Initialize(engine);
        }

        public void Shutdown() {
            var viewModel = Control.DataContext as DevExpress.CodeRush.ContinuousTesting.UI.ViewModel.CodeCoverageViewModel;
            if (viewModel == null)
                return;
            viewModel.Close();
        }

        public virtual void LocateActive(IMethodInfo info) {
            if (info == null)
                return;
            if (Control == null)
                return;
            var viewModel = Control.DataContext as DevExpress.CodeRush.ContinuousTesting.UI.ViewModel.CodeCoverageViewModel;
            if (viewModel == null)
                return;

            viewModel.LocateActive(info);
        }

        /// <summary>
        /// Returning true routes Ctrl+F to HandleCtrlFKeyDown, which reports whether the search
        /// control took focus.
        /// </summary>
        protected override bool CanHandleCtrlFKeyDown() {
            return true;
        }
        protected override bool HandleCtrlFKeyDown() {
            return Control.FocusSearchControl();
        }
    }
}
