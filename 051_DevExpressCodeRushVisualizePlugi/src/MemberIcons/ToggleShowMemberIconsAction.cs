/*
 * Registers an editor action that flips the member-icon switch, saves it and reports the new value
 * to toggle tracking. Its status is always visible and enabled, and it shows as checked only while
 * icons are on.
 */
namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons
{
	using System.ComponentModel.Composition;
	using DevExpress.CodeRush.Foundation.Actions;
	using DevExpress.CodeRush.VisualizePlugins.MemberIcons.Options;

	[ExportAction]
	public class ToggleShowMemberIconsAction : ActionBase
	{
		[Import]
		internal MemberIconOptionsProvider OptionsProvider { get; set; }

		protected override bool CanTrackExecuteActionEvent
		{
			get { return false; }
		}

		protected override void ExecuteAction(ActionExecuteInfo info)
		{
			// The flip is saved before tracking, so the tracked value is the one just stored.
			OptionsProvider.Options.Enabled = !OptionsProvider.Options.Enabled;
			OptionsProvider.Save();
			TrackToggleEvent("MemberIcons", OptionsProvider.Options.Enabled);
			// Marks the command as consumed once the toggle is done.
			info.Handled = true;
		}

		public override void DoQueryStatus(ActionQueryStatusInfo info)
		{
			info.Flags = ActionQueryStatusFlags.Visible | ActionQueryStatusFlags.Enabled;

			// When icons are off, the early return leaves the Checked flag unset.
			if (!OptionsProvider.Options.Enabled)
				return;

			info.Flags |= ActionQueryStatusFlags.Checked;
		}

		public override string ActionName => "ToggleMemberIcons";

		public override string ButtonText => "Show member icons";

		public override bool Register => true;

		public override bool RegisterInHost => true;

		public override bool SyncHostShortcut => true;
	}
}
