/*
 * Defines an action that flips the Enabled flag of the RegionPaintingOptions stored under the
 * "Neutral" key and saves it back. Both execution and status queries reread the options through
 * the imported storage service, so the Checked state shown follows the saved value.
 */
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.VisualizePlugins.Regions.Options;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VisualizePlugins.Regions {
  [ExportAction]
  sealed class ToggleRegionPaintingAction : ActionBase {

    [Import]
    public IOptionsStorageService OptionsService { get; set; }

    protected override bool CanTrackExecuteActionEvent {
      get { return false; }
    }

    protected override void ExecuteAction(ActionExecuteInfo info) {
      // Options yields null when the service import is absent, so this early return also keeps
      // SaveOptions below from running on a null service.
      RegionPaintingOptions options = Options;
      if (options == null)
        return;

      options.Enabled = !options.Enabled;
      OptionsService.SaveOptions(options, "Neutral");
      TrackToggleEvent("RegionPainting", options.Enabled);
      info.Handled = true;
    }

    public override void DoQueryStatus(ActionQueryStatusInfo info) {
      // Supported and Visible are always set; Checked is added only when the options load and are
      // enabled.
      info.Flags = ActionQueryStatusFlags.Supported | ActionQueryStatusFlags.Visible;
      RegionPaintingOptions options = Options;
      if ((options == null) || !options.Enabled)
        return;

      info.Flags |= ActionQueryStatusFlags.Checked;
    }

    RegionPaintingOptions Options {
      get { return OptionsService?.GetOptions<RegionPaintingOptions>("Neutral"); }
    }

    public override string ActionName {
      get { return "ToggleRegionPainting"; }
    }

    public override string ButtonText {
      get { return "Region Painting"; }
    }

    public override bool Register {
      get { return true; }
    }

    public override bool RegisterInHost {
      get { return true; }
    }

    public override bool SyncHostShortcut {
      get { return true; }
    }
  }
}
