/*
 * Describes disposable record storage with a path, version, name, readiness and read/write flags.
 * It declares Begin/End pairs for writing and reading, an Optimize call, and an invalidation
 * event.
 */
using System;
using System.Collections.Generic;

namespace CR_ImportNamespace.Caching {
    public interface IRecordStorage : IDisposable {
        string StoragePath { get; }
        int Version { get; }
        string Name { get; }
        bool Initialized { get; }
        bool CanWrite { get; }
        bool CanRead { get; }
        event StorageInvalidatedEventHandler StorageInvalidated;
        void BeginWrite();
        void EndWrite();
        void BeginRead();
        void EndRead();
        void Optimize();
    }

    /// <summary>
    /// The generic form adds keyed add, read, update and remove of typed records, enumeration, and
    /// totals of record size and invalidated size.
    /// </summary>
    public interface IRecordStorage<Record> : IRecordStorage, IDisposable {
        long AddNewRecord(Record record);
        void RemoveRecord(Record record);
        void UpdateRecord(Record record);
        Record ReadRecord(long key);
        IEnumerable<Record> GetRecords(bool existingOnly);
        long TotalInvalidatedSize { get; }
        long TotalRecordSize { get; }
    }
}
