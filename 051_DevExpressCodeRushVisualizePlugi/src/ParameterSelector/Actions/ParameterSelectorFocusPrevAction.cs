/*
 * Exported action named ParameterSelectorFocusPrevious. When the imported parameter selector
 * service is present and active, it moves focus to the previous parameter through that service.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.ParameterSelector;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector.Actions {
    [ExportAction]
    public class ParameterSelectorFocusPrevAction : ActionBase {
        public override string ActionName { get; } = "ParameterSelectorFocusPrevious";
        public override string Description { get; } = "Focus the previous parameter";

        [Import]
        public IParameterSelectorService Service { get; set; }

        protected override void ExecuteAction(ActionExecuteInfo info) {
            if (Service == null) {
                return;
            }

            if (!Service.IsActive) {
                return;
            }

            Service.FocusPrevious();
            // Handled is set only after FocusPrevious runs. A missing or inactive service leaves
            // info unchanged.
            info.Handled = true;
        }
    }
}
