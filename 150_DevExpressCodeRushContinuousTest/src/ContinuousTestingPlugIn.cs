/*
 * Ties continuous testing to the CodeRush plug-in lifecycle: the imported engine starts on
 * initialization and stops on finalization, and a registered action opens the code coverage
 * window. InitializePlugIn calls ContinuousTestingEngine without a null check, so that import must
 * be filled first.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.ContinuousTesting.Core;
using DevExpress.CodeRush.Engine;
using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.ContinuousTesting.PlugIn {
    public class ContinuousTestingPlugIn : StandardPlugIn {
        private IContainer components;
        internal DevExpress.CodeRush.Engine.Action ShowCodeCoverageWindowAction { get; private set; }

        [Import]
        public IContinuousTestingEngine ContinuousTestingEngine { get; set; }

        [Import]
        public ICodeCoverageWindowEngine CodeCoverageWindowEngine { get; set; }

        void cmdShowCodeCoverageWindow_Execute(ExecuteEventArgs ea) {
            // If the window engine import is absent, the action does nothing.
            if (CodeCoverageWindowEngine != null)
                CodeCoverageWindowEngine.ShowCodeCoverageWindow();
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
            // The base initializes before the engine starts, and FinalizePlugIn reverses this
            // order.
            ContinuousTestingEngine.Start();
        }

        public override void FinalizePlugIn() {
            ContinuousTestingEngine.Stop();
            base.FinalizePlugIn();
        }

        public ContinuousTestingPlugIn() {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing) {
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The action is created with the components container, so Dispose releases it.
        /// </summary>
        void InitializeComponent() {
            components = new Container();
            ShowCodeCoverageWindowAction = new DevExpress.CodeRush.Engine.Action(components);
            ((ISupportInitialize)(ShowCodeCoverageWindowAction)).BeginInit();
            ShowCodeCoverageWindowAction.ActionName = "ShowCodeCoverage";
            ShowCodeCoverageWindowAction.CommonMenu = null;
            ShowCodeCoverageWindowAction.Description = "Displays CodeRush CodeCoverage window";
            ShowCodeCoverageWindowAction.Register = true;
            ShowCodeCoverageWindowAction.RegisterInHost = false;
            ShowCodeCoverageWindowAction.RegisterMenuButton = false;
            ShowCodeCoverageWindowAction.Execute += cmdShowCodeCoverageWindow_Execute;
            ((ISupportInitialize)(ShowCodeCoverageWindowAction)).EndInit();
        }
    }
}
