/*
 * Describes the disposable service that hands out cached tables and indexes by name and finds a
 * table's connection as primary or secondary. It also reloads tables and triggers index builds,
 * and reports invalidated or missed tables by name.
 */
using System;

namespace CR_ImportNamespace.Caching {
    public interface ICachingService : IDisposable {
        string GetStoragePath(string name);
        int GetCacheVersion();
        ICachedTable GetTable(string name);
        ICachedIndex GetIndex(string name);
        ICachedConnection FindConnection(ICachedTable table, bool primaryTable);
        void ReloadTable(string name);
        void TriggerBuildingIndexes();
        object SyncObject { get; }
        event TableInvalidatedEventHandler TableInvalidated;
        event CacheMissedEventHandler CacheMissed;
    }
}
