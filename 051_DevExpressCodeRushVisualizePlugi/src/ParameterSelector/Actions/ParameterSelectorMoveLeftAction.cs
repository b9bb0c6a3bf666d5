/*
 * Exported action named ParameterSelectorMoveLeft. When the imported parameter selector service is
 * present and active, it asks the service to move the parameter left.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.ParameterSelector;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector.Actions {
    [ExportAction]
    public class ParameterSelectorMoveLeftAction : ActionBase {
        public override string ActionName { get; } = "ParameterSelectorMoveLeft";
        public override string Description { get; } = "Move parameter left";

        [Import]
        public IParameterSelectorService Service { get; set; }

        protected override void ExecuteAction(ActionExecuteInfo info) {
            if (Service == null) {
                return;
            }

            if (!Service.IsActive) {
                return;
            }

            Service.MoveLeft();
            // Handled is set only after MoveLeft runs. A missing or inactive service leaves info
            // unchanged.
            info.Handled = true;
        }
    }
}
