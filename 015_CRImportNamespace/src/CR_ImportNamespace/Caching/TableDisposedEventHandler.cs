/*
 * Declares the callback for a table's TableDisposed event, which receives that table.
 */
namespace CR_ImportNamespace.Caching {
    public delegate void TableDisposedEventHandler(ICachedTable sender);
}
