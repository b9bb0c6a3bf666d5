/*
 * Describes a named index owned by a caching service. It has a lock object and an async-support
 * flag, can be built whole or rebuilt for one table in synchronous or asynchronous form, and lists
 * table names.
 */
using System.Collections.Generic;

namespace CR_ImportNamespace.Caching {
    public interface ICachedIndex {
        string Name { get; }
        ICachingService Owner { get; }
        object SyncObject { get; }
        bool SupportsAsyncMode { get; }
        void TriggerBuilding();
        void TriggerBuildingAsync();
        void RebuildIndexPart(string tableName, bool invalidate);
        void RebuildIndexPartAsync(string tableName, bool invalidate);
        IEnumerable<string> TableNames();
    }
}
