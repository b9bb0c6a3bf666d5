/*
 * Runs the debugger to the caret with every breakpoint switched off for the duration of the call,
 * then switches the same breakpoints back on. Availability and menu state depend only on an active
 * solution having at least one project, and debugger mode is not checked here. ExecuteAction does
 * the disable, run and restore steps inside a try/finally pair.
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
	internal class RunToCursorNoBreakpointsAction : ActionBase
	{
		public const string ActionNameText = "RunToCursorNoBreakpoints";
		public const string ButtonTextText = "Run To Cursor Ignoring Breakpoints";
		public const string DescriptionText = "Runs program to cursor position ignoring all breakpoints.";

		[Import]
		public ISolutionServices Solution { get; set; }
		[Import]
		public IDebuggerServices Debugger { get; set; }
		[Import]
		public IBreakpointServices Breakpoints { get; set; }

		public override bool GetAvailability(string parameters)
		{
			var solution = Solution.ActiveSolution;
			// Any() on Projects means a solution with zero projects counts as unavailable, the
			// same test QueryStatus uses.
			return solution != null && solution.Projects.Any();
		}

		protected override void QueryStatus(ActionQueryStatusInfo info)
		{
			ActionQueryStatusFlags flags = ActionQueryStatusFlags.SupportsState;
			var solution = Solution.ActiveSolution;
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
			// The value returned here is what EnableBreakpoints receives later, so restoration
			// works from exactly what this call reported disabling.
			var disabledBreakpoints = Breakpoints.DisableAllBreakpoints();
			try
			{
				Debugger.RunToCursor();
			}
			finally
			{
				// This runs in finally, so breakpoints are restored even when RunToCursor throws.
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
