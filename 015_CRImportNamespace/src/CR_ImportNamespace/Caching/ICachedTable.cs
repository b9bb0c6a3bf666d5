/*
 * Describes a disposable, named table of records owned by a caching service. Records are read all
 * at once, optionally existing ones only, or by long key. They are added, with a key returned,
 * updated, or removed singly or in batches. Five events report missed, removed, added, updated or
 * disposed state. Begin/End pairs are declared for update and read access.
 */
using System;
using System.Collections.Generic;

namespace CR_ImportNamespace.Caching {
    public interface ICachedTable : IDisposable {
        string Name { get; }
        ICachingService Owner { get; }
        IEnumerable<IRecord> GetRecords();
        IEnumerable<IRecord> GetRecords(bool existingOnly);
        IRecord GetRecord(long key);
        IRecord GetRecordSync(long key);
        void BeginUpdate();
        void EndUpdate();
        void BeginRead();
        void EndRead();
        long AddRecord(ICachedRecord record);
        void UpdateRecord(ICachedRecord record, bool raiseEvent = true);
        void RemoveRecord(ICachedRecord record);
        void RemoveRecords(IEnumerable<ICachedRecord> records);


        event TableMissedEventHandler TableMissed;
        event RemovedRecordsEventHandler RemovedRecords;
        event AddedNewRecordEventHandler AddedNewRecord;
        event UpdatedRecordEventHandler UpdatedRecord;
        event TableDisposedEventHandler TableDisposed;
    }
}
