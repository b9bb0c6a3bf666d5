/*
 * An editor action that flips the IntelliRush Enabled option, saves it, records the toggle under
 * the name "IntelliRush" and marks the action handled. Its status query always reports Available
 * and Enabled, and adds Toggled while the option is on. The options container arrives by MEF
 * import, so both methods may run while it is still unset. Each method then treats a missing
 * container or missing options as off.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.IntelliRush.Options;

namespace DevExpress.CodeRush.Intellisense.IntelliRush {
    [ExportAction]
    public class ToggleIntelliRushAction : ActionBase {
        [Import]
        internal IIntelliRushOptionsContainer OptionsContainer { get; set; }

        protected override bool CanTrackExecuteActionEvent => false;
        protected override void ExecuteAction(ActionExecuteInfo info) {
            // With no container or options, it returns before doing anything, and info.Handled is
            // left as it was.
            if (OptionsContainer == null || OptionsContainer.Options == null)
                return;
            OptionsContainer.Options.Enabled = !OptionsContainer.Options.Enabled;
            OptionsContainer.SaveOptions();

            // Options.Enabled is read after the flip and the save, so tracking gets the state now
            // in effect.
            TrackToggleEvent("IntelliRush", OptionsContainer.Options.Enabled);

            info.Handled = true;
        }
        public override void DoQueryStatus(ActionQueryStatusInfo info) {
            info.Flags = ActionQueryStatusFlags.Available | ActionQueryStatusFlags.Enabled;

            IntelliRushOptions options = OptionsContainer?.Options;
            if (options == null || !options.Enabled)
                return;
            info.Flags |= ActionQueryStatusFlags.Toggled;
        }
        public override string ActionName => "ToggleIntelliRush";
        public override string ButtonText => "Enable IntelliRush";
        public override bool Register => true;
        public override bool RegisterInHost => true;
        public override bool SyncHostShortcut => true;
    }
}
