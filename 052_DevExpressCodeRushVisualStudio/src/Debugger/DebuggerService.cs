/*
 * Tracks the Visual Studio debugger's state and offers stepping and data-tip commands on top of
 * it. Start subscribes to the listener's CurrentStatementChanged event, which supplies
 * CurrentCallStack, and advises a DebuggerEventsSink whose mode changes drive the started,
 * stopped, break, run and design events; Stop undoes both. Mode, thread and engine queries read
 * the DTE automation model directly. Continue and the step commands act on the program of the top
 * frame of the last reported call stack, so they do nothing until a statement change has been
 * reported.
 */
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio.Commands;
using DevExpress.ZenmeRix.Interop;
using DevExpress.CodeRush.VisualStudio.Debugger;
using DevExpress.CodeRush.Wpf;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.ComponentModel.Composition;
using Window = System.Windows.Window;
using Task = System.Threading.Tasks.Task;

namespace DevExpress.CodeRush.VisualStudio.Debugger {
    [Export(typeof(IDebuggerServices)), Export(typeof(IStartable))]
    public class DebuggerService : IDebuggerServices, IStartable {
        [Import]
        IVsServices VsService { get; set; }
        [Import]
        IDebuggerEventsListener DebuggerEvents { get; set; }
        [Import]
        ICommandRegistration Commands { get; set; }
        [Import]
        IDebuggerOutput Output { get; set; }

        /// <summary>
        /// The events listener subscribes to this to re-arm its statement-changed reporting for
        /// each new run.
        /// </summary>
        public event EventHandler DebuggerStarted;
        public event EventHandler DebuggerStopped;
        public event EventHandler DebuggerEnteredBreakMode;
        public event EventHandler DebuggerEnteredRunMode;
        public event EventHandler DebuggerEnteredDesignMode;

        DebuggerEventsSink debuggerEventsSink = new DebuggerEventsSink();
        /// <summary>
        /// Stop unadvises only when this cookie is non-zero.
        /// </summary>
        uint debuggerEventsSinkCookie;

        // Interface implementation //

        int IStartable.Order {
            get { return 130; }
        }

        void IStartable.Start() {
            DebuggerEvents.CurrentStatementChanged += DebuggerEvents_CurrentStatementChanged;
            debuggerEventsSink.DebuggerModeChanged += DebuggerModeChanged;

            // A failed advise is only logged, and the handler subscriptions made above stay in
            // place.
            int result = VsService.VsShellDebugger.AdviseDebuggerEvents(debuggerEventsSink, out debuggerEventsSinkCookie);
            if(Win32.HResult.Failed(result))
                Log.SendErrorWithStackTrace("Could not start debugger events sink. Error code {0:x}", result);
        }

        void IStartable.Stop() {
            DebuggerEvents.CurrentStatementChanged -= DebuggerEvents_CurrentStatementChanged;
            debuggerEventsSink.DebuggerModeChanged -= DebuggerModeChanged;

            if(debuggerEventsSinkCookie != 0) {
                int result = VsService.VsShellDebugger.UnadviseDebuggerEvents(debuggerEventsSinkCookie);
                if(Win32.HResult.Failed(result))
                    Log.SendErrorWithStackTrace("Could not stop debugger events sink. Error code {0:x}", result);
            }
        }

        public IDebuggerEngineInfo CurrentDebuggerEngineInfo {
            get {
                // A missing link in the DTE chain, or an exception while mapping the frame's
                // language, yields null.
                if(VsService == null || VsService.DTE == null || VsService.DTE.Debugger == null || VsService.DTE.Debugger.CurrentStackFrame == null) return null;
                try {
                    return KnownVsDebuggerEngines.GetByDebuggerLanguage(VsService.DTE.Debugger.CurrentStackFrame.Language);
                } catch(Exception ex) {
                    Log.SendException(ex);
                    return null;
                }
            }
        }

        public bool InRunMode {
            get {
                // Each mode property returns false when the DTE debugger is unavailable, so all
                // three can be false at once.
                if(VsService == null || VsService.DTE == null || VsService.DTE.Debugger == null) return false;

                return VsService.DTE.Debugger.CurrentMode == EnvDTE.dbgDebugMode.dbgRunMode;
            }
        }

        public bool InBreakMode {
            get {
                if(VsService == null || VsService.DTE == null || VsService.DTE.Debugger == null) return false;

                return VsService.DTE.Debugger.CurrentMode == EnvDTE.dbgDebugMode.dbgBreakMode;
            }
        }

        public bool InDesignMode {
            get {
                if(VsService == null || VsService.DTE == null || VsService.DTE.Debugger == null) return false;

                return VsService.DTE.Debugger.CurrentMode == EnvDTE.dbgDebugMode.dbgDesignMode;
            }
        }

        public uint? ActiveThreadID {
            get {
                if(VsService == null || VsService.DTE == null || VsService.DTE.Debugger == null || VsService.DTE.Debugger.CurrentThread == null) return null;
                // DTE gives the thread id as an int; it is cast to uint, the type the listener's
                // events carry.
                return (uint)VsService.DTE.Debugger.CurrentThread.ID;
            }
        }

        public ICallStack CurrentCallStack { get; private set; }

        public IProgram CurrentProgram {
            // Null when no call stack has been reported or it has no top frame, which turns
            // Continue and the step commands into no-ops.
            get { return CurrentCallStack?.FirstFrame?.GetProgram(); }
        }

        // Module implementation //

        IVsDebugger2 shellDebugger2;
        internal IVsDebugger2 ShellDebugger2 {
            get {
                // The IVsDebugger2 is cached after the first successful cast. While the cast
                // fails, every access tries again and logs another error.
                shellDebugger2 = shellDebugger2 ?? VsService.VsShellDebugger as IVsDebugger2;
                if(shellDebugger2 == null) Log.SendError("Debugger service could not attach to IVsDebugger2 instance.");
                return shellDebugger2;
            }
        }

        /// <summary>
        /// Returns true only when every step succeeds: a debugger, a non-empty expression, a
        /// created data tip, the main window's handle and a successful Show. Coordinates go through
        /// Convert.ToInt32, which rounds halves to even, so 10.5 becomes 10 and 11.5 becomes 12. A
        /// fixed 10 by 10 rectangle at the origin is passed as the exempt area.
        /// </summary>
        public bool ShowDataTip(string expressionCode, double x, double y) {
            if(ShellDebugger2 == null) return false;
            if(string.IsNullOrEmpty(expressionCode)) return false;
            IVsEnhancedDataTip dataTipWindow;
            int result = ShellDebugger2.CreateDataTip(expressionCode, 0, out dataTipWindow);
            if(result != VSConstants.S_OK || dataTipWindow == null) return false;
            Window window = System.Windows.Application.Current.MainWindow;
            if(window == null) return false;
            IntPtr windowHandle = window.GetHandle();
            if(windowHandle == IntPtr.Zero) return false;
            POINT[] data = { new POINT { x = Convert.ToInt32(x), y = Convert.ToInt32(y) } };
            RECT[] rectToExmpt = { new RECT { top = 0, bottom = 10, left = 0, right = 10 } };
            result = dataTipWindow.Show(windowHandle, data, rectToExmpt);
            if(result != VSConstants.S_OK) return false;
            return true;
        }

        public void Continue() {
            CurrentProgram?.Continue();
        }
        public void StepOver() {
            CurrentProgram?.StepOver();
        }
        public void StepInto() {
            CurrentProgram?.StepInto();
        }
        public void StepInto(ICodePath codePath) {
            // The command id is 29184 plus the code path's index, so index 2 runs command 29186 in
            // the debug command set.
            uint menuID = (uint)(29184 + codePath.Index);
            Commands.Execute(VisualStudioCommands.GUID_VsDebugCommandSet, menuID, null);
        }
        public void StepOut() {
            CurrentProgram?.StepOut();
        }
        public void RunToCursor() {
            VsService?.DTE?.Debugger?.RunToCursor(true);
        }
        void DebuggerEvents_CurrentStatementChanged(object sender, DebuggerStatementChangedEventArgs e) {
            // The held reference is simply replaced here; only entering design mode disposes the
            // stack.
            CurrentCallStack = e.CallStack;
        }

        /// <summary>
        /// False until the first non-design mode change and reset on each return to design mode, so
        /// DebuggerStarted fires once per run instead of on every break or resume.
        /// </summary>
        bool running = false;
        void DebuggerModeChanged(object sender, DebuggerModeChangedEventArgs e) {
            try {
                // Design mode ends the run: the call stack is disposed and dropped, and then
                // DebuggerEnteredDesignMode is raised before DebuggerStopped. DebuggerStopped is
                // raised on every design-mode change, even when no run was recorded.
                if(e.IsInDesignMode) {
                    running = false;
                    CurrentCallStack?.Dispose();
                    CurrentCallStack = null;
                    OnDebuggerEnteredDesignMode(EventArgs.Empty);
                    OnDebuggerStopped(EventArgs.Empty);
                } else {
                    // For a run that starts in Run mode and then breaks, subscribers see
                    // EnteredRunMode, Started and then EnteredBreakMode. Other modes, such as
                    // EncMask, raise no mode event but can still raise Started.
                    if(e.IsInBreakMode)
                        OnDebuggerEnteredBreakMode(EventArgs.Empty);
                    else if(e.IsInRunMode)
                        OnDebuggerEnteredRunMode(EventArgs.Empty);
                    if(!running)
                        OnDebuggerStarted(EventArgs.Empty);
                    running = true;
                }
            } catch(Exception ex) {
                // An exception from a subscriber is logged and cuts short the remaining
                // notifications for this change.
                Log.SendException(ex);
            }
        }

        void OnDebuggerStarted(EventArgs ea) {
            DebuggerStarted?.Invoke(this, ea);
        }
        void OnDebuggerStopped(EventArgs ea) {
            DebuggerStopped?.Invoke(this, ea);
        }
        void OnDebuggerEnteredBreakMode(EventArgs ea) {
            DebuggerEnteredBreakMode?.Invoke(this, ea);
        }
        void OnDebuggerEnteredRunMode(EventArgs ea) {
            DebuggerEnteredRunMode?.Invoke(this, ea);
        }
        void OnDebuggerEnteredDesignMode(EventArgs ea) {
            DebuggerEnteredDesignMode?.Invoke(this, ea);
        }
    }
}
