/*
 * Steps out of the current call with every breakpoint switched off, then switches the same
 * breakpoints back on. Besides needing a solution with projects, this action requires the debugger
 * to be in break mode, both in GetAvailability and in QueryStatus.
 */
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.Platform.Breakpoints;

namespace DevExpress.CodeRush.DebugVisualizer.Actions
{
	[ExportAction]
	internal class StepOutNoBreakpointsAction : ActionBase
	{
		public const string ActionNameText = "StepOutNoBreakpoints";
		public const string ButtonTextText = "Step Out Ignoring Breakpoints";
		public const string DescriptionText = "Steps out of current call ignoring all breakpoints.";

		[Import]
		public ISolutionServices Solution { get; set; }
		[Import]
		public IDebuggerServices Debugger { get; set; }
		[Import]
		public IBreakpointServices Breakpoints { get; set; }

		public override bool GetAvailability(string parameters)
		{
			var solution = Solution.ActiveSolution;
			return (solution != null && solution.Projects.Any()) && Debugger.InBreakMode;
		}

		protected override void QueryStatus(ActionQueryStatusInfo info)
		{
			ActionQueryStatusFlags flags = ActionQueryStatusFlags.SupportsState;
			var solution = Solution.ActiveSolution;
			// Any of the three failures hides and disables the command; only a loaded solution
			// with projects, in break mode, makes it visible.
			if (solution == null || !solution.Projects.Any() || !Debugger.InBreakMode)
			{
				flags |= ActionQueryStatusFlags.Hidden | ActionQueryStatusFlags.Disabled;
			}
			else
			{
				flags |= ActionQueryStatusFlags.Visible;
			}
			info.Flags = flags;
		}

		protected override void ExecuteAction(ActionExecuteInfo info)
		{
			info.Handled = true;
			// Whatever DisableAllBreakpoints returns is handed back to EnableBreakpoints, so
			// restoration works from exactly what this call reported disabling.
			var disabledBreakpoints = Breakpoints.DisableAllBreakpoints();
			try
			{
				Debugger.StepOut();
			}
			finally
			{
				// This runs in finally, so breakpoints come back on even if StepOut throws.
				Breakpoints.EnableBreakpoints(disabledBreakpoints);
			}
		}

		public override string ActionName
		{
			get { return ActionNameText; }
		}

		public override string ButtonText
		{
			get { return ButtonTextText; }
		}

		public override string Description
		{
			get { return DescriptionText; }
		}

		public override bool Register
		{
			get { return true; }
		}

		public override bool RegisterInHost
		{
			get { return true; }
		}

		public override bool SyncHostShortcut
		{
			get { return true; }
		}
	}
}
