/*
 * Exported action named ParameterSelectorCancel. When the imported parameter selector service is
 * present and active, it cancels the current parameter selection through that service.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.ParameterSelector;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector.Actions {
    [ExportAction]
    public class ParameterSelectorCancelAction : ActionBase {
        public override string ActionName { get; } = "ParameterSelectorCancel";
        public override string Description { get; } = "Cancels the parameter selection";

        [Import]
        public IParameterSelectorService Service { get; set; }

        protected override void ExecuteAction(ActionExecuteInfo info) {
            if (Service == null) {
                return;
            }

            if (!Service.IsActive) {
                return;
            }

            Service.Cancel();
            // Handled is set only after Cancel runs. Otherwise info is left unchanged.
            info.Handled = true;
        }
    }
}
