/*
 * Event data saying whether the debugger stopped or continued on leaving break mode. The two
 * shared instances cover both cases.
 */
using System;
namespace DevExpress.CodeRush.DebugVisualizer.Core {
	public class DebuggerExitBreakModeEventArgs : EventArgs {
		public static readonly DebuggerExitBreakModeEventArgs Stopped = new DebuggerExitBreakModeEventArgs(true);
		public static readonly DebuggerExitBreakModeEventArgs Continued = new DebuggerExitBreakModeEventArgs(false);
		public DebuggerExitBreakModeEventArgs(bool debuggerStopped) {
			DebuggerStopped = debuggerStopped;
		}
		public bool DebuggerStopped { get; }
	}
}
