/*
 * Base type for named monitors, whose virtual hooks receive a cause when the manager initializes
 * or finalizes them.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class Monitor
    {
        protected internal virtual void InitializeMonitor(InitializeCause cause) { }
        protected internal virtual void FinalizeMonitor(FinalizeCause cause) { }
        protected internal abstract string Name { get; }
    }
}
