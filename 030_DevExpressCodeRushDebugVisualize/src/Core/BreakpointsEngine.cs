/*
 * Sets and clears temporary breakpoints through the imported debugger and breakpoint services,
 * marking each one with the same tag so that all of them can be deleted at once. Both services are
 * filled in by composition import and must be set before either method is called.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Breakpoints;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.DebugVisualizer.Options;

namespace DevExpress.CodeRush.DebugVisualizer.Core {
	#region BreakpointsEngine
	class BreakpointsEngine {
		[Import]
		public IDebuggerServices DebuggerService { get; set; }
		[Import]
		public IBreakpointServices BreakpointService { get; set; }
		public void ToggleTempBreakpoint(int line, int offset) {
			if(DebuggerService.InDesignMode) {
				BreakpointService.Toggle(line, offset, "", "", "",
					ConditionType.IfConditionTrue, 0, HitCountType.BreakAlways, true, "", Constants.TempBreakpoint);
				return;
			}
			// Outside design mode, the breakpoint is limited to the active thread when one is
			// known. For example, thread 12 gives the condition "ThreadId == 12"; with no active
			// thread the condition stays empty.
			string threadCondition = DebuggerService.ActiveThreadID.HasValue ? "ThreadId == " + DebuggerService.ActiveThreadID : string.Empty;
			BreakpointService.Toggle(line, offset, "", threadCondition, "",
				ConditionType.IfConditionTrue, 0, HitCountType.BreakAlways, true, "", Constants.TempBreakpoint);
		}
		public void RemoveTempBreakpoints() {
			BreakpointService.DeleteAllTagged(Constants.TempBreakpoint);
		}
	}
	#endregion
}
