/*
 * Forwards the shell debugger's mode-change notifications as DebuggerModeChanged events, reusing
 * one cached args object per mode.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using Task = System.Threading.Tasks.Task;

namespace DevExpress.CodeRush.VisualStudio.Debugger {
    sealed class DebuggerEventsSink : IVsDebuggerEvents {
        /// <summary>
        /// This cache is static, so every sink shares it. A mode not listed here is appended at
        /// runtime, and later changes to that mode reuse the same instance.
        /// </summary>
        static DebuggerModeChangedEventArgs[] args = {
            new DebuggerModeChangedEventArgs(DBGMODE.DBGMODE_Run),
            new DebuggerModeChangedEventArgs(DBGMODE.DBGMODE_Design),
            new DebuggerModeChangedEventArgs(DBGMODE.DBGMODE_Break),
            new DebuggerModeChangedEventArgs(DBGMODE.DBGMODE_EncMask)
        };

        // Events
        public event EventHandler<DebuggerModeChangedEventArgs> DebuggerModeChanged;

        int IVsDebuggerEvents.OnModeChange(DBGMODE dbgmodeNew) {
            OnDebuggerModeChanged(dbgmodeNew);
            // 0 is S_OK, so the notification is acknowledged whether or not anyone is subscribed.
            return 0;
        }

        void OnDebuggerModeChanged(DBGMODE dbgmodeNew) {
            DebuggerModeChanged?.Invoke(this, GetEventArgs(dbgmodeNew));
        }

        /// <summary>
        /// A linear search over the cached modes. A miss is logged only once per new mode, because
        /// after the append the next lookup finds it.
        /// </summary>
        DebuggerModeChangedEventArgs GetEventArgs(DBGMODE dbgMode) {
            for(int i = 0; i < args.Length; ++i)
                if(args[i].Mode == dbgMode)
                    return args[i];

            Log.SendWarning("Unknown debugger mode: {0}", dbgMode);
            var list = new List<DebuggerModeChangedEventArgs>(args);
            DebuggerModeChangedEventArgs mode = new DebuggerModeChangedEventArgs(dbgMode);
            list.Add(mode);
            args = list.ToArray();

            return mode;
        }
    }
}
