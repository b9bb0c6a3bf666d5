/*
 * Event data raised before a context is processed: the required context, whether the current scope
 * is being left, and the reason for processing.
 */
using System;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
    public class DebuggerContextProcessingEventArgs : EventArgs
    {
        public DebuggerContextProcessingEventArgs(IDebuggerContext context, bool leavingScope, ContextProcessingReason reason)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            Context = context;
            LeavingScope = leavingScope;
            Reason = reason;
        }

        public IDebuggerContext Context { get; }
        public bool LeavingScope { get; }
        public ContextProcessingReason Reason { get; }
    }
}
