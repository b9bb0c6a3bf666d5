/*
 * Declares the callback for a task provider's TaskAvailable event.
 */
namespace CR_ImportNamespace.Threading {
    public delegate void TaskAvailableEventHandler(TaskAvailableEventArgs ea);
}
