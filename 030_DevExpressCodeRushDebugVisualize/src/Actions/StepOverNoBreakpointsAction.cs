/*
 * Steps over the current statement with every breakpoint switched off, then switches the same
 * breakpoints back on. Availability and visibility depend only on an active solution with at least
 * one project, and debugger mode is part of neither test. ExecuteAction pairs the disable and
 * restore steps in try/finally around StepOver.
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
	internal class StepOverNoBreakpointsAction : ActionBase
	{
		public const string ActionNameText = "StepOverNoBreakpoints";
		public const string ButtonTextText = "Step Over Ignoring Breakpoints";
		public const string DescriptionText = "Steps over current statement ignoring all breakpoints.";

		[Import]
		public ISolutionServices Solution { get; set; }
		[Import]
		public IDebuggerServices Debugger { get; set; }
		[Import]
		public IBreakpointServices Breakpoints { get; set; }

		public override bool GetAvailability(string parameters)
		{
			var solution = Solution.ActiveSolution;
			return (solution != null && solution.Projects.Any());
		}

		protected override void QueryStatus(ActionQueryStatusInfo info)
		{
			ActionQueryStatusFlags flags = ActionQueryStatusFlags.SupportsState;
			var solution = Solution.ActiveSolution;
			// A null solution, or one with zero projects, hides and disables the command.
			if (solution == null || !solution.Projects.Any())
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
			// The returned value is the input to EnableBreakpoints below, which ties restoration
			// to what this call reported disabling.
			var disabledBreakpoints = Breakpoints.DisableAllBreakpoints();
			try
			{
				Debugger.StepOver();
			}
			finally
			{
				// This runs in finally, so breakpoints are restored even when StepOver throws.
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
