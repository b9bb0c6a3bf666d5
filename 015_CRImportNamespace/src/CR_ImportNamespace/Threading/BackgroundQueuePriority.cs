/*
 * Declares four queue priority levels; None is zero and the default.
 */
namespace CR_ImportNamespace.Threading {
    public enum BackgroundQueuePriority {
        None,
        Low,
        Normal,
        High
    }
}
