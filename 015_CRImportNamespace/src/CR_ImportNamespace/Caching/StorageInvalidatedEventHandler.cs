/*
 * Declares the callback for the StorageInvalidated event, which receives the storage itself.
 */
namespace CR_ImportNamespace.Caching {
    public delegate void StorageInvalidatedEventHandler(IRecordStorage sender);
}
