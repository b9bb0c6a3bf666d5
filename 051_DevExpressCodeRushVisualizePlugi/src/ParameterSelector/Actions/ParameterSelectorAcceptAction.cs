/*
 * Exported action named ParameterSelectorAccept. When the imported parameter selector service
 * exists and is active, it tells the service to accept the current parameter selection.
 */
using DevExpress.CodeAnalysis.ParameterSelector;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.TextEditor;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector.Actions {
    [ExportAction]
    public class ParameterSelectorAcceptAction : ActionBase {
        public override string ActionName { get; } = "ParameterSelectorAccept";
        public override string Description { get; } = "Accept the parameter selection";

        [Import]
        public IParameterSelectorService Service { get; set; }

        protected override void ExecuteAction(ActionExecuteInfo info) {
            if (Service == null) {
                return;
            }

            if (!Service.IsActive) {
                return;
            }

            Service.Accept();
            // Handled is set only after Accept runs. With the service missing or inactive, info is
            // left unchanged.
            info.Handled = true;
        }
    }
}
