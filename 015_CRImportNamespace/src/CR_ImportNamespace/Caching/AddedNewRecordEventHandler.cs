/*
 * Declares the callback for a table's AddedNewRecord event, which receives the table and a record.
 */
namespace CR_ImportNamespace.Caching {
    public delegate void AddedNewRecordEventHandler(ICachedTable sender, IRecord record);
}
