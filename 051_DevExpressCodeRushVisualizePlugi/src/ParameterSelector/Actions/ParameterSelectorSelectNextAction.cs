/*
 * Exported action registered as ParameterSelectorFocusNext. When the imported parameter selector
 * service is present and active, it calls FocusNext on that service.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.ParameterSelector;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector.Actions {
    [ExportAction]
    public class ParameterSelectorSelectNextAction : ActionBase {
        public override string ActionName { get; } = "ParameterSelectorFocusNext";
        public override string Description { get; } = "Focus the next parameter";

        [Import]
        public IParameterSelectorService Service { get; set; }

        protected override void ExecuteAction(ActionExecuteInfo info) {
            if (Service == null) {
                return;
            }

            if (!Service.IsActive) {
                return;
            }

            Service.FocusNext();
            // Handled is set only after FocusNext runs. A missing or inactive service leaves info
            // unchanged.
            info.Handled = true;
        }
    }
}
