using System;
using System.Collections.Generic;
using System.Threading;
using Monitor = System.Threading.Monitor;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser.Diagnostics;

namespace CR_ImportNamespace.Threading {
    /// <summary>
    /// Takes the tasks of the providers its host supplies and runs them one at a time on a
    /// background thread, higher priority queues first.
    /// </summary>
    public class BackgroundTaskService : IBackgroundTaskService {
        class QueuedTask {
            public IBackgroundTask Task;
            public string QueueMoniker;
            public BackgroundQueuePriority Priority;
        }

        readonly object _SyncObject = new object();
        readonly List<QueuedTask> _Queue = new List<QueuedTask>();
        readonly List<IBackgroundTaskProvider> _Providers = new List<IBackgroundTaskProvider>();
        readonly Thread _Thread;
        bool _Processing;
        bool _Disposed;

        public BackgroundTaskService(IBackgroundTaskServiceHost host) {
            _Thread = new Thread(ProcessQueue) { IsBackground = true, Name = "ImportNamespace tasks" };
            _Thread.Start();
            if (host == null)
                return;
            foreach (IBackgroundTaskProvider provider in host.RequestTaskProviders(this)) {
                provider.TaskAvailable += Provider_TaskAvailable;
                _Providers.Add(provider);
            }
        }

        void Provider_TaskAvailable(TaskAvailableEventArgs ea) {
            if (ea == null || ea.Tasks == null)
                return;
            if (ea.ExecutePromptly) {
                foreach (IBackgroundTask task in ea.Tasks)
                    RunTask(new QueuedTask { Task = task, QueueMoniker = ea.QueueMoniker, Priority = ea.Priority });
                return;
            }
            bool added = false;
            lock (_SyncObject) {
                foreach (IBackgroundTask task in ea.Tasks) {
                    QueuedTask item = new QueuedTask { Task = task, QueueMoniker = ea.QueueMoniker, Priority = ea.Priority };
                    int index = _Queue.FindIndex(queued => queued.Priority < item.Priority);
                    _Queue.Insert(index < 0 ? _Queue.Count : index, item);
                    added = true;
                }
                Monitor.PulseAll(_SyncObject);
            }
            if (added && TaskAvailable != null)
                TaskAvailable();
        }

        void RunTask(QueuedTask item) {
            try {
                if (!item.Task.Aborted)
                    item.Task.Execute();
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
            finally {
                item.Task.Dispose();
            }
            if (TaskProcessed != null)
                TaskProcessed(item.Task, item.QueueMoniker);
        }

        void ProcessQueue() {
            while (true) {
                QueuedTask item;
                lock (_SyncObject) {
                    while (_Queue.Count == 0 && !_Disposed)
                        Monitor.Wait(_SyncObject);
                    if (_Disposed)
                        return;
                    item = _Queue[0];
                    _Queue.RemoveAt(0);
                    _Processing = true;
                }
                RunTask(item);
                bool empty;
                lock (_SyncObject) {
                    _Processing = false;
                    empty = _Queue.Count == 0;
                    Monitor.PulseAll(_SyncObject);
                }
                if (empty && QueueIsEmpty != null)
                    QueueIsEmpty();
            }
        }

        public object SyncObject { get { return _SyncObject; } }
        public bool HasUnprocessedTasks { get { lock (_SyncObject) return _Queue.Count > 0; } }
        public int TaskCount { get { lock (_SyncObject) return _Queue.Count; } }
        public bool ProcessingTask { get { return _Processing; } }

        public void WaitForAllTasksProcessed() {
            lock (_SyncObject)
                while ((_Queue.Count > 0 || _Processing) && !_Disposed)
                    Monitor.Wait(_SyncObject);
        }
        public void ExecuteAllTaskProviders() {
            foreach (IBackgroundTaskProvider provider in _Providers)
                provider.Execute();
        }
        public IBackgroundTaskProvider GetProvider(string providerName) {
            return _Providers.Find(provider => provider.Name == providerName);
        }
        public IEnumerable<IBackgroundTaskProvider> GetProviders() {
            return _Providers;
        }

        public event TaskProcessedHandler TaskProcessed;
        public event DefaultHandler TaskAvailable;
        public event DefaultHandler QueueIsEmpty;

        public void Dispose() {
            List<QueuedTask> left;
            lock (_SyncObject) {
                _Disposed = true;
                left = new List<QueuedTask>(_Queue);
                _Queue.Clear();
                Monitor.PulseAll(_SyncObject);
            }
            foreach (QueuedTask item in left)
                item.Task.Dispose();
            foreach (IBackgroundTaskProvider provider in _Providers) {
                provider.TaskAvailable -= Provider_TaskAvailable;
                provider.Dispose();
            }
            _Providers.Clear();
        }
    }
}
