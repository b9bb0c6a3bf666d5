/*
 * Describes a disposable task with its owning provider, a settable Aborted flag, and Execute.
 */
using System;

namespace CR_ImportNamespace.Threading {
    public interface IBackgroundTask : IDisposable {
        IBackgroundTaskProvider Owner { get; }
        bool Aborted { get; set; }
        void Execute();
    }
}
