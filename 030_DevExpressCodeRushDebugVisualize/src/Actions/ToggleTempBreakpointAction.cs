/*
 * Defines an editor command that toggles a temporary breakpoint at the caret. It reports itself
 * available only when the active text view has focus. Its status hides it when no solution with
 * projects is open, and its caption depends on the debugger's design mode. Execution turns the
 * caret offset into a line and character and passes them to the imported breakpoint engine. The
 * imported services are read without null checks, so every member relies on composition having
 * filled them first.
 */
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform.Debugger;
using System.ComponentModel.Composition;
using System.Linq;

namespace DevExpress.CodeRush.DebugVisualizer.Actions
{
	[ExportAction]
	internal class ToggleTempBreakpointAction : ActionBase
	{
		public const string ActionNameText = "ToggleTempBreakpoint";

		public const string DescriptionText = "Toggles breakpoint scoped to current thread and debug session.";
		/// <summary>
		/// Captions chosen by QueryStatus: the temp caption while the debugger is in design mode,
		/// the thread-scoped one otherwise.
		/// </summary>
		public const string CaptionToggleBreakpointScopedToCurrentThread = "Toggle Breakpoint Scoped To Current Thread";
		public const string CaptionToggleTempBreakpoint = "Toggle Temp Breakpoint";

		[Import]
		public IActiveContextServices ActiveContext { get; set; }

		[Import]
		public ISolutionServices Solution { get; set; }

		[Import]
		public IDebuggerServices Debugger { get; set; }

		[Import]
		public TempBreakpointsEngine Engine { get; set; }

		/// <summary>
		/// Unlike QueryStatus, this ignores whether a solution is open; only a focused active text
		/// view counts.
		/// </summary>
		public override bool GetAvailability(string parameters)
		{
			var activeTextView = ActiveContext.GetActiveTextView();

			return activeTextView != null && activeTextView.IsFocused;
		}

		protected override void QueryStatus(ActionQueryStatusInfo info)
		{
			var flags = ActionQueryStatusFlags.Supported;

			var solution = Solution.ActiveSolution;

			// A missing solution or one with no projects makes the command both invisible and
			// disabled, while Supported stays set in every case.
			if (solution == null || !solution.Projects.Any())
			{
				flags |= ActionQueryStatusFlags.Invisible | ActionQueryStatusFlags.Disabled;
			} else
			{
				var textView = ActiveContext.GetActiveTextView();

				// Without LogicallyEnabled the command stays visible but not enabled whenever the
				// text view is missing or unfocused.
				if (textView != null && textView.IsFocused)
				{
					flags |= ActionQueryStatusFlags.LogicallyEnabled;
				}
			}

			info.Flags = flags;
			info.Text = Debugger.InDesignMode ? CaptionToggleTempBreakpoint : CaptionToggleBreakpointScopedToCurrentThread;
		}

		protected override void ExecuteAction(ActionExecuteInfo info)
		{
			// Set before the checks, so the command counts as handled even when it returns early
			// without toggling anything.
			info.Handled = true;

			var textView = ActiveContext.GetActiveTextView();

			if (textView?.TextBuffer == null)
			{
				return;
			}

			var caret = textView.Caret;

			if (caret == null)
			{
				return;
			}

			var position = caret.CaretPosition;

			var buffer = textView.TextBuffer;

			// The engine takes a line and character rather than an offset, so the caret position
			// is converted through the buffer that holds it.
			buffer.GetLineAndCharacterFromPosition(position, out int line, out int character);

			Engine.ToggleTempBreakpoint(line, character);
		}

		public override string ActionName { get { return ActionNameText; } }

		public override string Description { get { return DescriptionText; } }

		public override bool Register { get { return true; } }

		public override bool RegisterInHost { get { return true; } }

		public override bool SyncHostShortcut { get { return true; } }
	}
}
