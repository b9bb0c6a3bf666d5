/*
 * Holds event data for the debugger entering a mode. The base class keeps the EnvDTE event reason,
 * and the break-mode subclass adds an execution action that handlers may set. ClearValues is
 * virtual, so resetting the subclass also resets the reason, and the subclass SetValues fills the
 * reason through the base before storing its own action.
 */
using EnvDTE;
using System;

namespace DevExpress.CodeRush.Core
{
    public class DebuggerEnterBreakModeEventArgs : DebuggerEnterModeEventArgs
    {
        private dbgExecutionAction _ExecutionAction;

        public DebuggerEnterBreakModeEventArgs()
        {
            ClearValues();
        }

        public DebuggerEnterBreakModeEventArgs(dbgEventReason reason, dbgExecutionAction executionAction)
        {
            SetValues(reason, executionAction);
        }

        protected internal override void ClearValues()
        {
            base.ClearValues();
            _ExecutionAction = default(dbgExecutionAction);
        }

        internal void SetValues(dbgEventReason reason, dbgExecutionAction executionAction)
        {
            SetValues(reason);
            _ExecutionAction = executionAction;
        }

        public dbgExecutionAction ExecutionAction { get { return _ExecutionAction; } set { _ExecutionAction = value; } }

    }

    public class DebuggerEnterModeEventArgs : EventArgs
    {
        private dbgEventReason _Reason;

        public DebuggerEnterModeEventArgs()
        {
            // ClearValues is virtual, so this call from the base constructor also runs a subclass
            // override, before that subclass's constructor body runs.
            ClearValues();
        }

        public DebuggerEnterModeEventArgs(dbgEventReason reason)
        {
            _Reason = reason;
        }

        protected internal virtual void ClearValues()
        {
            _Reason = default(dbgEventReason);
        }

        internal void SetValues(dbgEventReason reason)
        {
            _Reason = reason;
        }

        public dbgEventReason Reason { get { return _Reason; } }

    }
}
