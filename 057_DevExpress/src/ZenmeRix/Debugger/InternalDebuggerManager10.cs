/*
 * Attaches to the shell debugger through its internal debugger interface and passes selected
 * debugger events on to the base manager. Start registers this object as the event sink and at
 * once reports the current session. Stop unregisters it and drops the reference, after which every
 * handler returns S_OK without forwarding. Each forwarding handler builds a fresh property
 * snapshot from the debugger's current frame, thread, stack and session, and ignores any arguments
 * the event itself carries. The other handlers only acknowledge their event.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Debugger;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using Microsoft.VisualStudio.Debugger.Interop.Internal;

namespace DevExpress.ZenmeRix.Debugger
{
    public class InternalDebuggerManager10 : InternalDebuggerManager, IDebuggerInternalEvents
    {
        /// <summary>
        /// Non-null only between a successful Start and Stop. Every forwarding handler checks it,
        /// so events arriving after Stop are acknowledged but not passed on.
        /// </summary>
        IDebuggerInternal _Debugger;
        /// <summary>
        /// Set while OnSessionDestroy is forwarding, so a nested destroy notification raised during
        /// that work returns at once instead of forwarding a second time.
        /// </summary>
        bool sessionDestroyGuard = false;

        public override bool IsInternalDebugger()
        {
            return _Debugger != null;
        }

        #region IInternalDebuggerInterop Members
        protected override bool Start()
        {
            // When already started, success is reported without registering the sink again.
            if (Started)
                return true;

            // The cast yields null when the shell debugger does not expose the internal interface,
            // which is the failure case logged below.
            _Debugger = DevExpress.ZenmeRix.Interop.VisualStudioServices.VsShellDebugger as IDebuggerInternal;
            if (_Debugger != null)
            {
                _Debugger.RegisterInternalEventSink(this);
                // A session that already exists when the sink is attached raises no create event,
                // so it is reported here directly.
                OnSessionCreate(_Debugger.CurrentSession);
            }
            else
                DevExpress.CodeRush.Diagnostics.Interop.Log.SendError("InternalDebuggerManager10: Could not attach to IDebuggerInternal instance.");
            return _Debugger != null;
        }
        protected override bool Stop()
        {
            if (_Debugger != null)
            {
                _Debugger.UnregisterInternalEventSink(this);
                _Debugger = null;
            }
            // Returns false whether or not a debugger was attached.
            return false;
        }
        #endregion

        #region IDebuggerInternalEvents
        public int OnCurrentFrameChange()
        {
            // The second argument of the property snapshot is null in every forwarding handler.
            if (_Debugger != null)
                return base.OnCurrentFrameChange(new DevExpress.CodeRush.Debugger.InternalDebuggerProperties(
                    _Debugger.CurrentStackFrame,
                    null,
                    _Debugger.CurrentThread,
                    _Debugger.CurrentStack,
                    _Debugger.CurrentSession));
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Process, program, mode, thread lifetime and time-context events are acknowledged with
        /// S_OK and otherwise ignored.
        /// </summary>
        public int OnCurrentProcessChange()
        {
            return VSConstants.S_OK;
        }
        public int OnCurrentProgramChange()
        {
            return VSConstants.S_OK;
        }
        public int OnCurrentStatementChange()
        {
            if (_Debugger != null)
                return base.OnCurrentStatementChange(new DevExpress.CodeRush.Debugger.InternalDebuggerProperties(
                    _Debugger.CurrentStackFrame,
                    null,
                    _Debugger.CurrentThread,
                    _Debugger.CurrentStack,
                    _Debugger.CurrentSession));
            return VSConstants.S_OK;
        }
        public int OnCurrentThreadChange()
        {
            if (_Debugger != null)
                return base.OnCurrentThreadChange(new DevExpress.CodeRush.Debugger.InternalDebuggerProperties(
                    _Debugger.CurrentStackFrame,
                    null,
                    _Debugger.CurrentThread,
                    _Debugger.CurrentStack,
                    _Debugger.CurrentSession));
            return VSConstants.S_OK;
        }
        public int OnEnterRunMode()
        {
            return VSConstants.S_OK;
        }
        public int OnModeChange(uint NewDebugMode)
        {
            return VSConstants.S_OK;
        }
        public int OnProcessCreate(IDebugProcess2 pProcess)
        {
            return VSConstants.S_OK;
        }
        public int OnProcessDeregister(IDebugCoreServer2 pServer, IDebugProcess2 pProcess)
        {
            return VSConstants.S_OK;
        }
        public int OnProcessDestroy(IDebugProcess2 pProcess)
        {
            return VSConstants.S_OK;
        }
        public int OnProcessRegister(IDebugCoreServer2 pServer, IDebugProcess2 pProcess)
        {
            return VSConstants.S_OK;
        }
        /// <summary>
        /// The pSession argument is ignored and the snapshot takes the debugger's current session
        /// instead. Start also calls this method directly.
        /// </summary>
        public int OnSessionCreate(IDebugSession2 pSession)
        {
            if (_Debugger != null)
                return base.OnSessionCreate(new DevExpress.CodeRush.Debugger.InternalDebuggerProperties(
                    _Debugger.CurrentStackFrame,
                    null,
                    _Debugger.CurrentThread,
                    _Debugger.CurrentStack,
                    _Debugger.CurrentSession));
            return VSConstants.S_OK;
        }
        public int OnSessionDestroy(IDebugSession2 pSession)
        {
            // When re-entered from the base handler, the event is acknowledged without being
            // forwarded.
            if (sessionDestroyGuard)
                return VSConstants.S_OK;
            try
            {
                sessionDestroyGuard = true;
                if (_Debugger != null)
                    return base.OnSessionDestroy(new DevExpress.CodeRush.Debugger.InternalDebuggerProperties(
                         _Debugger.CurrentStackFrame,
                         null,
                         _Debugger.CurrentThread,
                         _Debugger.CurrentStack,
                         _Debugger.CurrentSession));
                return VSConstants.S_OK;
            }
            finally
            {
                // The guard is reset in finally, so an exception from the base handler cannot
                // leave it set and silence later destroy events.
                sessionDestroyGuard = false;
            }
        }
        public int OnSetNextStatement()
        {
            if (_Debugger != null)
                return base.OnSetNextStatement(new DevExpress.CodeRush.Debugger.InternalDebuggerProperties(
                    _Debugger.CurrentStackFrame,
                    null,
                    _Debugger.CurrentThread,
                    _Debugger.CurrentStack,
                    _Debugger.CurrentSession));
            return VSConstants.S_OK;
        }
        public int OnShellModeChange(uint NewShellMode)
        {
            return VSConstants.S_OK;
        }
        public int OnThreadCreate(IDebugThread2 pThread)
        {
            return VSConstants.S_OK;
        }
        public int OnThreadDestroy(IDebugThread2 pThread)
        {
            return VSConstants.S_OK;
        }
        public int OnTimeContextChange()
        {
            return VSConstants.S_OK;
        }
        #endregion
    }
}
