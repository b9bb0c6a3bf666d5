/*
 * Lets the user flip the Enabled flag of the BuildEngineOptions stored under the "Neutral" key,
 * and shows that flag as the command's checked state. ExecuteAction loads the options, inverts
 * Enabled, saves them back under the same key and reports the new value. DoQueryStatus loads the
 * same options each time the host queries, so the check mark follows whatever was last saved.
 */
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.VisualStudio.Services.Options;
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Services;

namespace DevExpress.CodeRush.VisualStudio.Actions {
    [ExportAction]
    public class ToggleStopBuildOnErrorAction : ActionBase {
        [Import]
        public IOptionsStorageService OptionsService { get; set; }

        /// <summary>
        /// The generic execute event is turned off here, and ExecuteAction reports a toggle event
        /// that carries the new Enabled value instead.
        /// </summary>
        protected override bool CanTrackExecuteActionEvent => false;

        protected override void ExecuteAction(ActionExecuteInfo info) {
            // When the options service is not imported or returns no options, nothing is saved and
            // info.Handled stays unset.
            var options = OptionsService?.GetOptions<BuildEngineOptions>("Neutral");
            if (options == null)
                return;
            options.Enabled = !options.Enabled;
            OptionsService?.SaveOptions(options, "Neutral");
            TrackToggleEvent("StopBuildOnError", options.Enabled);
            info.Handled = true;
        }

        public override void DoQueryStatus(ActionQueryStatusInfo info) {
            // The command is always enabled and visible; the Checked flag is added only when the
            // options load and Enabled is true.
            info.Flags = ActionQueryStatusFlags.Enabled | ActionQueryStatusFlags.Visible;
            var options = OptionsService?.GetOptions<BuildEngineOptions>("Neutral");
            if (options == null || !options.Enabled)
                return;
            info.Flags |= ActionQueryStatusFlags.Checked;
        }

        public override string ActionName {
            get {
                return "ToggleStopBuildOnError";
            }
        }
        public override string ButtonText {
            get {
                return "Stop Build on Error";
            }
        }

        public override bool Register => true;

        public override bool RegisterInHost => true;

        public override bool SyncHostShortcut => true;
    }
}
