/*
 * Turns Visual Studio command execution into three debugger-related events. Start subscribes to
 * the imported IVSEvents.CommandExecuting and Stop unsubscribes, so VSEvents must already be
 * imported. Calling Start twice without Stop would raise each event twice. Commands are matched
 * first by command-set GUID and then by command ID. Commands that match none of the listed pairs
 * raise nothing.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.VisualStudio.Commands;
using DevExpress.ZenmeRix.Interop;

namespace DevExpress.CodeRush.VSDebugVisualizer {
    [Export(typeof(IHostEvents))]
    class HostEvents : IHostEvents {
        /// <summary>
        /// Raised for restart, step into, step out and stop debugging, and for opening the
        /// Breakpoints or Watch window.
        /// </summary>
        public event EventHandler CommandCausingLeaveScopeExecuting;
        /// <summary>
        /// Raised for start debugging, step over, inspect data tips, run to cursor and quick watch.
        /// </summary>
        public event EventHandler CommandNotCausingLeaveScopeExecuting;
        /// <summary>
        /// Raised only for Set Next Statement; handlers receive the CommandExecutingEventArgs as
        /// their args.
        /// </summary>
        public event EventHandler SetNextStatementExecuting;

        [Import]
        IVSEvents VSEvents { get; set; }

        public void Start() {
            VSEvents.CommandExecuting += VSEvents_CommandExecuting;
        }

        public void Stop() {
            VSEvents.CommandExecuting -= VSEvents_CommandExecuting;
        }

        /// <summary>
        /// Exceptions thrown by this method or by subscribers are logged and swallowed, so they do
        /// not reach the command dispatch that raised CommandExecuting.
        /// </summary>
        void VSEvents_CommandExecuting(object sender, CommandExecutingEventArgs ea) {
            try {
                if(ea.CommandGroup == VisualStudioCommands.CMDSETID_StandardCommandSet97) {
                    if(ea.CommandID == (uint)VisualStudioCommands.ECMD.SETNEXTSTATEMENT) {
                        SetNextStatementExecuting?.Invoke(this, ea);
                    } else if(ea.CommandID == (uint)VisualStudioCommands.ECMD.RESTART ||
                              ea.CommandID == (uint)VisualStudioCommands.ECMD.STEPINTO ||
                              ea.CommandID == (uint)VisualStudioCommands.ECMD.STEPOUT ||
                              ea.CommandID == (uint)VisualStudioCommands.ECMD.STOPDEBUGGING) {
                        CommandCausingLeaveScopeExecuting?.Invoke(this, ea);
                    } else if(ea.CommandID == (uint)VisualStudioCommands.ECMD.STARTDEBUGGING ||
                              ea.CommandID == (uint)VisualStudioCommands.ECMD.STEPOVER) {
                        CommandNotCausingLeaveScopeExecuting?.Invoke(this, ea);
                    }
                } else if(ea.CommandGroup == VisualStudioCommands.GUID_VsDebugCommandSet) {
                    if(ea.CommandID == (uint)VisualStudioCommands.cmdidBreakpointsWindow ||
                        ea.CommandID == (uint)VisualStudioCommands.cmdidWatchWindow) {
                        CommandCausingLeaveScopeExecuting?.Invoke(this, ea);
                    } else if(ea.CommandID == (uint)VisualStudioCommands.cmdidInspectDataTips ||
                              ea.CommandID == (uint)VisualStudioCommands.cmdidRunToCursor ||
                              ea.CommandID == (uint)VisualStudioCommands.cmdidEditQuickWatch) {
                        CommandNotCausingLeaveScopeExecuting?.Invoke(this, ea);
                    }
                }
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }
    }
}
