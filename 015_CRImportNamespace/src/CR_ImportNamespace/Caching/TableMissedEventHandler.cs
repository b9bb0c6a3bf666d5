/*
 * Declares the callback for a table's TableMissed event, which receives that table.
 */
namespace CR_ImportNamespace.Caching {
    public delegate void TableMissedEventHandler(ICachedTable sender);
}
