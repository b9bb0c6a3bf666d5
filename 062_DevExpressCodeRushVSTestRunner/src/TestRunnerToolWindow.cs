/*
 * Hosts the test runner control in a tool window. Construction sets the icon and records the
 * window in the static Instance. Initialize creates the control, starts it with the services of
 * TestWindowEngine.Instance and adds it to the window, and Ctrl+F is routed to the control's
 * search box.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;
using DevExpress.CodeRush.TestRunner.Core;
using DevExpress.CodeRush.VisualStudio.ToolWindows;

namespace DevExpress.CodeRush.VSTestRunner {
    [Guid(TestRunnerWindowGuid)]
    public class TestRunnerToolWindow : DxToolWindow {
        public const string TestRunnerWindowGuid = "0016B4F5-9D25-4F85-88D2-B625E8F26D99";
        public const string Title = "Test Runner";
        private bool isControlStarted;

        public static TestRunnerToolWindow Instance { get; set; }

        internal UI.TestRunnerControl Control { get; private set; }

        public TestRunnerToolWindow() {
            BitmapImageMoniker = new Microsoft.VisualStudio.Imaging.Interop.ImageMoniker {
                Guid = new System.Guid("EB765667-1D45-4239-83A5-27EFAEBCDBFC"),
                Id = 1
            };
            // Instance holds the most recently constructed window.
            Instance = this;
        }

        protected override void Initialize() {
            base.Initialize();
            Caption = Title;
            Control = new UI.TestRunnerControl();
            var testWindowEngine = TestWindowEngine.Instance;
            Start(testWindowEngine);
            AddControl(Control);
        }

        protected override bool CanHandleCtrlFKeyDown() { return true; }
        protected override bool HandleCtrlFKeyDown() {
            if(Control == null) {
                return false;
            }
            Control.FocusSearchControl();
            return true;
        }

        /// <summary>
        /// Starts the control at most once, and a null engine leaves it unstarted so that a later
        /// call can start it. Control is dereferenced, so this only works after Initialize has
        /// created it.
        /// </summary>
        public void Start(TestWindowEngine testWindowEngine) {
            if(isControlStarted) {
                return;
            }
            if(testWindowEngine == null) {
                return;
            }
            Control.Start(testWindowEngine.TestRunnerServices, testWindowEngine.WorkspaceServices, testWindowEngine.DocumentServices, testWindowEngine.OutcomeCollector, testWindowEngine.NavigationService);
            isControlStarted = true;
        }
    }
}
