/*
 * Describes the disposable task service. It has a lock object, a pending-task flag, a task count
 * and a processing flag. It can wait for all tasks, run every provider, and look up providers by
 * name or as a list. Events report processed tasks, new tasks and an empty queue.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace CR_ImportNamespace.Threading {
    public interface IBackgroundTaskService : IDisposable {
        object SyncObject { get; }
        bool HasUnprocessedTasks { get; }
        int TaskCount { get; }
        void WaitForAllTasksProcessed();
        void ExecuteAllTaskProviders();
        IBackgroundTaskProvider GetProvider(string providerName);
        IEnumerable<IBackgroundTaskProvider> GetProviders();
        bool ProcessingTask { get; }
        event TaskProcessedHandler TaskProcessed;
        event DefaultHandler TaskAvailable;
        event DefaultHandler QueueIsEmpty;
    }
}
