/*
 * Exported action named ParameterSelectorMoveRight. When the imported parameter selector service
 * is present and active, it asks the service to move the parameter right.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.ParameterSelector;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector.Actions {
    [ExportAction]
    public class ParameterSelectorMoveRightAction : ActionBase {
        public override string ActionName { get; } = "ParameterSelectorMoveRight";
        public override string Description { get; } = "Move parameter right";

        [Import]
        public IParameterSelectorService Service { get; set; }

        protected override void ExecuteAction(ActionExecuteInfo info) {
            if (Service == null) {
                return;
            }

            if (!Service.IsActive) {
                return;
            }

            Service.MoveRight();
            // Handled is set only after MoveRight runs. A missing or inactive service leaves info
            // unchanged.
            info.Handled = true;
        }
    }
}
