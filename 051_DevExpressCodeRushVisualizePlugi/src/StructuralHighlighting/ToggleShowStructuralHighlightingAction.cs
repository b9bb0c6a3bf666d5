/*
 * Toggles structural highlighting from an editor command. Each run flips Enabled in the "Neutral"
 * options, saves them and reports the new state. The command always shows as enabled and
 * checkable, and it is checked only while the stored option is on.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Options;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting {
  [ExportAction]
  sealed class ToggleShowStructuralHighlightingAction : ActionBase {
    [Import]
    public IOptionsStorageService OptionsService { get; set; }
    protected override bool CanTrackExecuteActionEvent => false;
    protected override void ExecuteAction(ActionExecuteInfo info) {
      var options = Options;
      if(options == null) {
        return;
      }
      // Options re-reads storage on every access, so this flips the freshly loaded value.
      options.Enabled = !options.Enabled;
      OptionsService.SaveOptions(options, "Neutral");
      TrackToggleEvent("StructuralHighlighting", options.Enabled);
      info.Handled = true;
    }
    public override void DoQueryStatus(ActionQueryStatusInfo info) {
      info.Flags = ActionQueryStatusFlags.Enabled | ActionQueryStatusFlags.SupportsChecked;
      var options = Options;
      // When options are unavailable, the command stays enabled but unchecked.
      if(options == null || !options.Enabled) {
        return;
      }
      info.Flags |= ActionQueryStatusFlags.Checked;
    }
    StructuralHighlightingOptions Options => OptionsService?.GetOptions<StructuralHighlightingOptions>("Neutral");
    public override string ActionName => "ToggleStructuralHighlighting";
    public override string ButtonText => "Show structural highlighting";
    public override bool Register => true;
    public override bool RegisterInHost => true;
    public override bool SyncHostShortcut => true;
  }
}
