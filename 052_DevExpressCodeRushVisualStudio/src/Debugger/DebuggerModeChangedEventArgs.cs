/*
 * Carries the new debugger mode and exposes flags for break, run and design mode; any other mode,
 * such as DBGMODE_EncMask, leaves all three false.
 */
using Microsoft.VisualStudio.Shell.Interop;
using System;

namespace DevExpress.CodeRush.VisualStudio.Debugger {
    class DebuggerModeChangedEventArgs : EventArgs {
        public DebuggerModeChangedEventArgs(DBGMODE mode) {
            Mode = mode;
        }

        internal DBGMODE Mode { get; }

        public bool IsInBreakMode {
            get { return Mode == DBGMODE.DBGMODE_Break; }
        }

        public bool IsInRunMode {
            get { return Mode == DBGMODE.DBGMODE_Run; }
        }

        public bool IsInDesignMode {
            get { return Mode == DBGMODE.DBGMODE_Design; }
        }
    }
}
