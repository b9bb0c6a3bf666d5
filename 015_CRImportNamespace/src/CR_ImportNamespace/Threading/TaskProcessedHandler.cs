/*
 * Declares the callback for the task service's TaskProcessed event, which receives the task and
 * its queue moniker.
 */
namespace CR_ImportNamespace.Threading {
    public delegate void TaskProcessedHandler(IBackgroundTask task, string queueMoniker);
}
