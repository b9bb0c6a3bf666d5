/*
 * Flips the Debug Visualizer's Enabled option and saves it. Outside design mode it also starts or
 * stops the visualizer to match the new value. QueryStatus shows the command checked whenever that
 * option is on.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;

namespace DevExpress.CodeRush.DebugVisualizer.Actions
{
	[ExportAction]
    internal class ToggleDebugVisualizerAction : ActionBase
    {
        public const string ActionNameText = "ToggleDebugVisualizer";
        public const string ButtonTextText = "Toggle Debug Visualizer";
        public const string DescriptionText = "Enables/disables Debug Visualizer.";

        [Import]
		public IDebuggerServices Debugger { get; set; }
		[Import]
		public IDebugVisualizerService DebugVisualizer { get; set; }

		protected override void QueryStatus(ActionQueryStatusInfo info)
		{
			ActionQueryStatusFlags status = ActionQueryStatusFlags.Visible | ActionQueryStatusFlags.SupportsState;
			if (DebugVisualizer.OptionsProvider.GeneralOptions.Enabled)
				status |= ActionQueryStatusFlags.Checked;
			info.Flags = status;
		}
		protected override void ExecuteAction(ActionExecuteInfo info)
		{
			var options = DebugVisualizer.OptionsProvider.GeneralOptions;
			// The new state is computed once and reused for saving, tracking and the start/stop
			// choice below.
			bool newState = !options.Enabled;
			options.Enabled = newState;
			DebugVisualizer.OptionsProvider.SaveGeneralOptions();
			TrackToggleEvent("DebugVisualizer", newState);
			info.Handled = true;
			// In design mode the option is only saved and tracked, and neither Start nor Stop is
			// called.
			if (Debugger.InDesignMode)
				return;
			// Enabling calls Start and disabling calls Stop, both with false.
			if (newState)
				DebugVisualizer.Start(false);
			else
				DebugVisualizer.Stop(false);
		}
		public override string ActionName { get { return ActionNameText; } }
		public override string ButtonText { get { return ButtonTextText; } }
		public override string Description { get { return DescriptionText; } }
		public override bool Register { get { return true; } }
		public override bool RegisterInHost { get { return true; } }
		public override bool SyncHostShortcut { get { return true; } }
	}
}
