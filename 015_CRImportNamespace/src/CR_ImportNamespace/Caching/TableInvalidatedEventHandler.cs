/*
 * Declares the callback for the caching service's TableInvalidated event, which receives a table
 * name.
 */
namespace CR_ImportNamespace.Caching {
    public delegate void TableInvalidatedEventHandler(string tableName);
}
