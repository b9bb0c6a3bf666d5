/*
 * Declares the callback for the caching service's CacheMissed event, which receives only a table
 * name.
 */
namespace CR_ImportNamespace.Caching {
    public delegate void CacheMissedEventHandler(string tableName);
}
