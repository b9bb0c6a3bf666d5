/*
 * Turns raw Visual Studio debug engine callbacks into a few .NET events. Start registers the
 * object as the shell debugger's event callback. Each callback is classified by GetDebugEventType,
 * which maps the event's GUID or COM interface to a DebugEvent value, and the callback handler
 * then raises ExitBreakMode, ProcessContinue, CurrentStatementChanged, DebuggerMessage,
 * DebuggerException or SessionDestroyed. A processContinued flag is set by process-continue events
 * and by the debugger service's DebuggerStarted event, and it lets through only the first
 * statement change after each continue or start. Stop removes both subscriptions.
 */
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using Task = System.Threading.Tasks.Task;

namespace DevExpress.CodeRush.VisualStudio.Debugger {
    [Export(typeof(IDebuggerEventsListener)), Export(typeof(IStartable))]
    public class DebuggerEventsListener : IDebuggerEventsListener, IDebugEventCallback2, IStartable {
        [Import]
        public IVsServices VsServices { get; set; }
        [Import]
        public IDebuggerServices DebuggerServices { get; set; }
        [Import]
        public IDebuggerOutput Output { get; set; }

        // Events
        public event EventHandler ExitBreakMode;
        public event EventHandler ProcessContinue;
        public event EventHandler SessionDestroyed;
        public event EventHandler<DebuggerStatementChangedEventArgs> CurrentStatementChanged;
        public event EventHandler<DebuggerMessageEventArgs> DebuggerMessage;
        public event EventHandler<DebuggerExceptionEventArgs> DebuggerException;

        // Fields
        readonly static Guid GUID_IDebugProcessContinueEvent = new Guid("{C703EBEA-42E7-4768-85A9-692EECBA567B}");
        readonly static Guid GUID_StatementChangedEvent = new Guid("{ce6f92d3-4222-4b1e-830d-3ecff112bf22}");
        readonly static Guid GUID_ICurrentThreadChangedEvent = new Guid("{8764364b-0c52-4c7c-af6a-8b19a8c98226}");
        readonly static Guid GUID_InternalEnterBreakMode = new Guid("04bcb310-5e1a-469c-87c6-4971e6c8483a");
        readonly static Guid GUID_InternalExitBreakMode = new Guid("29e2d4a0-503e-4e17-91ea-ea021570a857");
        readonly static Guid GUID_InternalExpressionDirtyEvent = new Guid("a1341116-e6ef-4c63-94eb-888680b79674");
        /// <summary>
        /// Checks run in a fixed order and the first match wins, so an event that matches several
        /// tests gets the earliest kind. For example, an event carrying the internal
        /// enter-break-mode GUID is EnterBreakMode even if it also implements IDebugBreakEvent2.
        /// Some kinds are recognised by the riidEvent GUID and others by the interface pEvent
        /// implements; anything that matches neither falls through to Unknown.
        /// </summary>
        DebugEvent GetDebugEventType(IDebugEvent2 pEvent, Guid riidEvent) {
            if(riidEvent == GUID_InternalEnterBreakMode)
                return DebugEvent.EnterBreakMode;
            if(riidEvent == GUID_InternalExitBreakMode)
                return DebugEvent.ExitBreakMode;
            if(riidEvent == GUID_StatementChangedEvent)
                return DebugEvent.StatementChanged;
            // The message, return-value and exception interfaces are tested before the
            // process-continue and thread GUIDs, so an object implementing IDebugMessageEvent2 is
            // reported as Message whatever GUID comes with it.
            if(pEvent is IDebugMessageEvent2)
                return DebugEvent.Message;
            if(pEvent is IDebugReturnValueEvent2)
                return DebugEvent.ReturnValue;
            if(pEvent is IDebugExceptionEvent2)
                return DebugEvent.Exception;
            if(riidEvent == GUID_IDebugProcessContinueEvent)
                return DebugEvent.ProcessContinue;
            if(riidEvent == GUID_ICurrentThreadChangedEvent)
                return DebugEvent.CurrentThreadChanged;
            if(riidEvent == GUID_InternalExpressionDirtyEvent)
                return DebugEvent.ExpressionDirty;
            if(pEvent is IDebugActivateDocumentEvent2)
                return DebugEvent.ActivateDocument;
            if(pEvent is IDebugAttachCompleteEvent2)
                return DebugEvent.AttachComplete;
            if(pEvent is IDebugBeforeSymbolSearchEvent2)
                return DebugEvent.BeforeSymbolSearch;
            if(pEvent is IDebugBreakEvent2)
                return DebugEvent.BreakEvent;
            if(pEvent is IDebugBreakpointBoundEvent2)
                return DebugEvent.BreakpointBound;
            if(pEvent is IDebugBreakpointErrorEvent2)
                return DebugEvent.BreakpointError;
            // IDebugBreakpointEvent2 is tested after the bound and error interfaces, so an object
            // that also implements one of those is classified as BreakpointBound or
            // BreakpointError instead.
            if(pEvent is IDebugBreakpointEvent2)
                return DebugEvent.BreakpointEvent;
            if(pEvent is IDebugBreakpointUnboundEvent2)
                return DebugEvent.BreakpointUnbound;
            if(pEvent is IDebugCanStopEvent2)
                return DebugEvent.CanStop;
            if(pEvent is IDebugCustomEvent110)
                return DebugEvent.Custom;
            if(pEvent is IDebugDocumentTextEvents2)
                return DebugEvent.DocumentText;
            if(pEvent is IDebugEngineCreateEvent2)
                return DebugEvent.EngineCreate;
            if(pEvent is IDebugEntryPointEvent2)
                return DebugEvent.EntryPoint;
            if(pEvent is IDebugErrorEvent2)
                return DebugEvent.Error;
            if(pEvent is IDebugExpressionEvaluationCompleteEvent2)
                return DebugEvent.ExpressionEvaluationComplete;
            if(pEvent is IDebugFuncEvalAbortedEvent2)
                return DebugEvent.FuncEvalAborted;
            if(pEvent is IDebugInterceptExceptionCompleteEvent2)
                return DebugEvent.InterceptExceptionComplete;
            if(pEvent is IDebugLoadCompleteEvent2)
                return DebugEvent.LoadComplete;
            if(pEvent is IDebugModuleLoadEvent2)
                return DebugEvent.ModuleLoad;
            if(pEvent is IDebugNoSymbolsEvent2)
                return DebugEvent.NoSymbols;
            if(pEvent is IDebugOutputStringEvent2)
                return DebugEvent.OutputString;
            if(pEvent is IDebugPortEvents2)
                return DebugEvent.Port;
            if(pEvent is IDebugProcessCreateEvent2)
                return DebugEvent.ProcessCreate;
            if(pEvent is IDebugProcessDestroyEvent2)
                return DebugEvent.ProcessDestroy;
            if(pEvent is IDebugProgramCreateEvent2)
                return DebugEvent.ProgramCreate;
            if(pEvent is IDebugProgramDestroyEvent2)
                return DebugEvent.ProgramDestroy;
            if(pEvent is IDebugProgramDestroyEventFlags2)
                return DebugEvent.ProgramDestroyFlags;
            if(pEvent is IDebugProgramNameChangedEvent2)
                return DebugEvent.ProgramNameChanged;
            if(pEvent is IDebugPropertyCreateEvent2)
                return DebugEvent.PropertyCreate;
            if(pEvent is IDebugPropertyDestroyEvent2)
                return DebugEvent.PropertyDestroy;
            if(pEvent is IDebugSessionCreateEvent2)
                return DebugEvent.SessionCreate;
            if(pEvent is IDebugSessionDestroyEvent2)
                return DebugEvent.SessionDestroy;
            if(pEvent is IDebugSettingsCallback2)
                return DebugEvent.SettingsCallback;
            if(pEvent is IDebugStepCompleteEvent2)
                return DebugEvent.StepComplete;
            if(pEvent is IDebugStopCompleteEvent2)
                return DebugEvent.StopComplete;
            if(pEvent is IDebugSymbolSearchEvent2)
                return DebugEvent.SymbolSearch;
            if(pEvent is IDebugThreadCreateEvent2)
                return DebugEvent.ThreadCreate;
            if(pEvent is IDebugThreadDestroyEvent2)
                return DebugEvent.ThreadDestroy;
            if(pEvent is IDebugThreadNameChangedEvent2)
                return DebugEvent.ThreadNameChanged;

            // A null pEvent fails every interface test and ends here unless its GUID matched
            // earlier.
            return DebugEvent.Unknown;
        }

        private const uint UINT_EnumFrameInfoFlags = 7340097u;

        /// <summary>
        /// The debugger calls this for every event once Start has advised. It returns S_OK on every
        /// path, including when a subscriber throws, because exceptions are logged instead of being
        /// turned into failure codes.
        /// </summary>
        int IDebugEventCallback2.Event(IDebugEngine2 pEngine, IDebugProcess2 pProcess, IDebugProgram2 pProgram, IDebugThread2 pThread, IDebugEvent2 pEvent, ref Guid riidEvent, uint dwAttrib) {
            DebugEvent eventType = DebugEvent.Unknown;
            // With no subscriber to any of the six events, the callback returns at once, skipping
            // classification, logging and the COM releases in the finally block.
            if(ExitBreakMode == null && DebuggerException == null && CurrentStatementChanged == null && DebuggerMessage == null && SessionDestroyed == null && ProcessContinue == null) return VSConstants.S_OK;
            try {
                eventType = GetDebugEventType(pEvent, riidEvent);
                // Unknown events are logged with their riidEvent GUID so an unrecognised event can
                // still be told apart in the output; recognised ones are logged by kind and
                // attribute flags only.
                if(eventType == DebugEvent.Event || eventType == DebugEvent.Unknown) Output?.WriteDebuggerEvent(eventType, ((enum_EVENTATTRIBUTES)dwAttrib).ToString(), riidEvent);
                else Output?.WriteDebuggerEvent(eventType, ((enum_EVENTATTRIBUTES)dwAttrib).ToString());
                if(eventType == DebugEvent.ExitBreakMode) {
                    OnExitBreakMode();
                    return VSConstants.S_OK;
                }
                if(eventType == DebugEvent.ProcessContinue) {
                    // Arms the StatementChanged branch below so that the next statement change
                    // after this continue is reported.
                    processContinued = true;
                    OnProcessContinue();
                    return VSConstants.S_OK;
                }
                if(eventType == DebugEvent.StepComplete) {
                    // On step completion the top frame of the thread's call stack is shown in the
                    // editor through IVsDebugger2.ShowSource, and nothing is raised to
                    // subscribers.
                    StackFrame newStackFrame = GetActiveCallStack(pThread).FirstFrame;
                    IVsTextView openedTextView;
                    (shellDebugger as IVsDebugger2).ShowSource(newStackFrame.VisualStudioDocumentContext, 1, 1, 0, 1, out openedTextView);
                    return VSConstants.S_OK;
                }
                if(eventType == DebugEvent.Exception) {
                    IDebugExceptionEvent2 exceptionEvent2 = pEvent as IDebugExceptionEvent2;
                    // Exceptions are reported by thread id only; a missing thread or a failed
                    // GetThreadId drops the event without notice.
                    if(exceptionEvent2 == null) return VSConstants.S_OK;
                    if(pThread == null) return VSConstants.S_OK;
                    uint threadID;
                    if(pThread.GetThreadId(out threadID) != VSConstants.S_OK) return VSConstants.S_OK;
                    OnDebuggerException(threadID);
                    return VSConstants.S_OK;
                }
                if(eventType == DebugEvent.Message) {
                    IDebugMessageEvent2 debugMessageEvent = pEvent as IDebugMessageEvent2;
                    if(debugMessageEvent == null) return VSConstants.S_OK;
                    // GetMessage fills a one-element array with the message type, but only the
                    // message text is passed on, and empty text is ignored.
                    enum_MESSAGETYPE[] arrMessageTypes = new enum_MESSAGETYPE[1];
                    string message, helpFileName;
                    uint helpFileNameID, messageType;
                    if(debugMessageEvent.GetMessage(arrMessageTypes, out message, out messageType, out helpFileName, out helpFileNameID) != VSConstants.S_OK) return VSConstants.S_OK;
                    if(string.IsNullOrEmpty(message)) return VSConstants.S_OK;
                    // A handler answers the message by setting DebuggerMessageEventArgs.Result. A
                    // null result, including the case with no handlers, leaves the event without a
                    // response.
                    uint? responseAction = OnDebuggerMessage(message);
                    if(responseAction != null) debugMessageEvent.SetResponse(responseAction.Value);
                    return VSConstants.S_OK;
                }
                if(eventType == DebugEvent.StatementChanged) {
                    // Only the first statement change after a continue or debugger start is
                    // reported, because the flag is cleared just before raising. Later changes are
                    // ignored until ProcessContinue or DebuggerStarted sets it again. If the call
                    // stack or thread id can't be obtained, the flag stays set and the next
                    // statement change gets another attempt.
                    if(!processContinued) return VSConstants.S_OK;
                    ICallStack callStack = GetActiveCallStack(pThread);
                    if(callStack == null) return VSConstants.S_OK;
                    uint threadID;
                    if(pThread.GetThreadId(out threadID) != VSConstants.S_OK) return VSConstants.S_OK;
                    processContinued = false;
                    OnCurrentStatementChanged(callStack, threadID);
                    return VSConstants.S_OK;
                }
                if(eventType == DebugEvent.SessionDestroy) {
                    OnSessionDestroy();
                    return VSConstants.S_OK;
                }
            } catch(Exception ex) {
                // eventType is still Unknown here if classification itself threw.
                Log.SendException(string.Format("Exception thrown in Debug Listener. Event type: {0}.", eventType), ex);
            } finally {
                // Each non-null COM argument wrapper is released once handling ends. Code that
                // keeps one of these references past this call may find the wrapper unusable once
                // its count reaches zero.
                if(pEngine != null && Marshal.IsComObject(pEngine))
                    Marshal.ReleaseComObject(pEngine);
                if(pProcess != null && Marshal.IsComObject(pProcess))
                    Marshal.ReleaseComObject(pProcess);
                if(pProgram != null && Marshal.IsComObject(pProgram))
                    Marshal.ReleaseComObject(pProgram);
                if(pThread != null && Marshal.IsComObject(pThread))
                    Marshal.ReleaseComObject(pThread);
                if(pEvent != null && Marshal.IsComObject(pEvent))
                    Marshal.ReleaseComObject(pEvent);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Attaches to the shell debugger only while shellDebugger is null. A repeated call skips
        /// the advise and goes straight to the DebuggerStarted subscription. If the shell debugger
        /// is unavailable, the error is logged and DebuggerStarted is not subscribed, so
        /// processContinued is then set only by process-continue events.
        /// </summary>
        public void Start() {
            if(shellDebugger == null) {
                shellDebugger = VsServices.VsShellDebugger;

                if(shellDebugger != null) {
                    shellDebugger.AdviseDebugEventCallback(this);
                } else {
                    Log.SendError("Debug Visualizer could not attach to IVsDebugger instance.");
                    return;
                }
            }
            DebuggerServices.DebuggerStarted += DebuggerServices_DebuggerStarted; ;
        }

        private void DebuggerServices_DebuggerStarted(object sender, EventArgs e) {
            // A new debugging run arms the statement-changed branch so the first location it stops
            // at is reported.
            processContinued = true;
        }

        /// <summary>
        /// Clearing shellDebugger lets a later Start advise again.
        /// </summary>
        public void Stop() {
            if(shellDebugger != null) {
                shellDebugger.UnadviseDebugEventCallback(this);
                shellDebugger = null;
            }
            DebuggerServices.DebuggerStarted -= DebuggerServices_DebuggerStarted;
        }

        // Fields
        IVsDebugger shellDebugger;
        /// <summary>
        /// Starts false, so statement changes are ignored until a continue event or DebuggerStarted
        /// arrives.
        /// </summary>
        bool processContinued = false;

        int IStartable.Order {
            get { return 15; }
        }

        /// <summary>
        /// Returns null for a null thread; otherwise it builds the stack from the thread and passes
        /// the Output sink along.
        /// </summary>
        StackFrameCollection GetActiveCallStack(IDebugThread2 pThread) {
            if(pThread == null) return null;
            return StackFrameCollection.FromDebugThread(pThread, Output);
        }
        void OnExitBreakMode() {
            ExitBreakMode?.Invoke(this, EventArgs.Empty);
        }
        void OnProcessContinue() {
            ProcessContinue?.Invoke(this, EventArgs.Empty);
        }
        void OnSessionDestroy() {
            SessionDestroyed?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// A null call stack raises nothing.
        /// </summary>
        void OnCurrentStatementChanged(ICallStack callStack, uint threadID) {
            if(callStack == null) return;
            CurrentStatementChanged?.Invoke(this, new DebuggerStatementChangedEventArgs(callStack, threadID));
        }
        /// <summary>
        /// Handlers run in turn on one shared args object, so with several subscribers the returned
        /// Result is whatever the last one to set it left. Copying the delegate to a local keeps
        /// the null check and the call on the same instance if a subscriber detaches in between.
        /// </summary>
        uint? OnDebuggerMessage(string message) {
            EventHandler<DebuggerMessageEventArgs> ev = DebuggerMessage;
            if(ev != null) {
                DebuggerMessageEventArgs args = new DebuggerMessageEventArgs(message);
                ev(this, args);
                return args.Result;
            }
            return null;
        }
        void OnDebuggerException(uint threadID) {
            DebuggerException?.Invoke(this, new DebuggerExceptionEventArgs(threadID));
        }
    }
}
