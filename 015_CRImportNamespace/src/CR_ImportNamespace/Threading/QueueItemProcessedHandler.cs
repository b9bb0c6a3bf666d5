/*
 * Declares a callback that receives a processed item and its queue moniker.
 */
namespace CR_ImportNamespace.Threading {
    public delegate void QueueItemProcessedHandler(object item, string queueMoniker);
}
