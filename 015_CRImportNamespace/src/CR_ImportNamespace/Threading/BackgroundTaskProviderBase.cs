using System;

namespace CR_ImportNamespace.Threading {
    /// <summary>
    /// Base for task providers: keeps the owning service and the provider's name, and raises the
    /// TaskAvailable and AbortTask events.
    /// </summary>
    public abstract class BackgroundTaskProviderBase : IBackgroundTaskProvider {
        readonly IBackgroundTaskService _Owner;
        readonly string _Name;

        protected BackgroundTaskProviderBase(IBackgroundTaskService owner, string name) {
            _Owner = owner;
            _Name = name;
        }

        public event TaskAvailableEventHandler TaskAvailable;
        public event AbortTaskEventHandler AbortTask;

        protected void RaiseTaskAvailable(TaskAvailableEventArgs ea) {
            TaskAvailableEventHandler handler = TaskAvailable;
            if (handler != null)
                handler(ea);
        }
        protected void RaiseAbortTask(EventArgs ea) {
            AbortTaskEventHandler handler = AbortTask;
            if (handler != null)
                handler(ea);
        }

        public IBackgroundTaskService Owner { get { return _Owner; } }
        public string Name { get { return _Name; } }
        public abstract string DisplayName { get; }
        public object TaskServiceSyncObject { get { return _Owner == null ? null : _Owner.SyncObject; } }

        public abstract void Execute();
        public virtual void Dispose() {
        }
    }
}
