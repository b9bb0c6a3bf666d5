/*
 * Describes a disposable, named task source with a display name, a lock object, TaskAvailable and
 * AbortTask events, and Execute.
 */
using System;

namespace CR_ImportNamespace.Threading {
    public interface IBackgroundTaskProvider : IDisposable {
        string Name { get; }
        string DisplayName { get; }
        object TaskServiceSyncObject { get; }
        event TaskAvailableEventHandler TaskAvailable;
        event AbortTaskEventHandler AbortTask;
        void Execute();
    }
}
