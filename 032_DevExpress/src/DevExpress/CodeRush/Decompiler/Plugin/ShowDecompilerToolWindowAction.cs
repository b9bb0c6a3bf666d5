using System.ComponentModel.Composition;
using DevExpress.CodeRush.Decompiler.Service;
using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.Decompiler.Plugin {

    [ExportAction]
    public class ShowDecompilerToolWindowAction: ActionBase {
        public const string ActionNameText = "ShowDecompiler";
        public const string ActionDescriptionText = "Displays CodeRush Decompiler window";

        public ShowDecompilerToolWindowAction() {
        }

        /// <summary>
        /// Handled tells the host whether the window request was passed on; it is false when the
        /// engine import is missing.
        /// </summary>
        protected override void ExecuteAction(ActionExecuteInfo info) {
            if(DecompilerWindowEngine == null) {
                info.Handled = false;
                return;
            }
            DecompilerWindowEngine.ShowDecompilerWindow();
            info.Handled = true;
        }

        [Import]
        public IDecompilerWindowEngine DecompilerWindowEngine { get; set; }

        public override string ActionName {
            get { return ActionNameText; }
        }
        public override string Description {
            get { return ActionDescriptionText; }
        }
        /// <summary>
        /// True for both Register and RegisterInHost, so the action is registered by name and in
        /// the host.
        /// </summary>
        public override bool Register {
            get { return true; }
        }
        public override bool RegisterInHost {
            get { return true; }
        }
    }
}
