/*
 * Creates breakpoints marked with TempBreakpointTag and deletes every breakpoint carrying that tag
 * whenever the debugger stops. Start and Stop attach and detach the DebuggerStopped handler. Each
 * Start call adds one more subscription, so Start and Stop need to be paired.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Breakpoints;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.DebugVisualizer.Actions
{
    [Export]
    internal class TempBreakpointsEngine
    {
        public const string TempBreakpointTag = "$CodeRushTempBreakpoint$";

        [Import]
        public IDebuggerServices Debugger { get; set; }
        [Import]
        public IBreakpointServices Breakpoints { get; set; }

        public void Start()
        {
            Debugger.DebuggerStopped += Debugger_DebuggerStopped;
        }
        public void Stop()
        {
            Debugger.DebuggerStopped -= Debugger_DebuggerStopped;
        }

        void Debugger_DebuggerStopped(object sender, EventArgs e)
        {
			try
			{
				// Exceptions are logged rather than rethrown, so a failed cleanup does not
				// propagate out of the debugger's event.
				Breakpoints.DeleteAllTagged(TempBreakpointTag);
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
        }

        public void ToggleTempBreakpoint(int line, int offset)
        {
            if (Debugger.InDesignMode)
            {
                Breakpoints.Toggle(line, offset, "", "", "", ConditionType.ConditionTrue, 0, HitCountType.BreakAlways, true, "", TempBreakpointTag);
            }
            else if (Debugger.InBreakMode || Debugger.InRunMode)
            {
                // The condition limits the breakpoint to the active thread: with thread ID 7 it
                // reads ThreadId == 7, and with no thread ID it is empty. Outside design, break
                // and run mode nothing is toggled.
                var threadCondition = Debugger.ActiveThreadID == null ? string.Empty : "ThreadId == " + Debugger.ActiveThreadID;
                Breakpoints.Toggle(line, offset, "", threadCondition, "", ConditionType.ConditionTrue, 0, HitCountType.BreakAlways, true, "", TempBreakpointTag);
            }
        }
    }
}
