using System;
using System.Collections.Generic;

namespace CR_ImportNamespace.Threading {
    /// <summary>
    /// The tasks a provider hands to the background service, with the queue they go to.
    /// </summary>
    public class TaskAvailableEventArgs : EventArgs {
        public string QueueMoniker { get; set; }
        public BackgroundQueuePriority Priority { get; set; }
        /// <summary>
        /// Run at once on the raising thread instead of being queued.
        /// </summary>
        public bool ExecutePromptly { get; set; }
        public IEnumerable<IBackgroundTask> Tasks { get; set; }
    }
}
