/*
 * Links a primary cached table to a secondary one so that removing primary records also removes
 * the secondary records a subclass judges dependent on them. If the subclass opts in, updating a
 * primary record does the same. The constructor subscribes to the caching service's invalidation
 * and cache-miss events, and each such event re-runs RequestTables. RequestTables re-fetches both
 * tables under the service's SyncObject and moves the primary-table subscriptions to the new
 * instance. Dispose undoes every subscription and drops both table references.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CR_ImportNamespace.Caching
{
    public abstract class CachedConnectionBase : ICachedConnection
    {
        /// <summary>
        /// Supplies both tables and the shared lock, and its events trigger re-fetching.
        /// </summary>
        private ICachingService _Owner;

        private String _PrimaryTableName;
        private String _SecondaryTableName;

        private ICachedTable _PrimaryTable;
        private ICachedTable _SecondaryTable;

        /// <summary>
        /// RequestTables runs last so that both names are set before the first lookup. A null table
        /// leaves that side unset until the next invalidation or miss event.
        /// </summary>
        public CachedConnectionBase(ICachingService owner, String primaryTable, String secondaryTable)
        {
            _Owner = owner;
            _Owner.TableInvalidated += new TableInvalidatedEventHandler(Owner_TableInvalidated);
            _Owner.CacheMissed += new CacheMissedEventHandler(Owner_CacheMissed);
            _PrimaryTableName = primaryTable;
            _SecondaryTableName = secondaryTable;
            RequestTables();
        }

        /// <summary>
        /// Detaching from the old primary table before replacing it avoids leaving handlers on an
        /// old instance, or subscribing twice when the service returns the same instance. Removing
        /// a freshly built delegate works because delegate equality compares target and method.
        /// </summary>
        private void RequestTables()
        {
            lock (_Owner.SyncObject)
            {
                if (_PrimaryTable != null)
                {
                    _PrimaryTable.RemovedRecords -= new RemovedRecordsEventHandler(PrimaryTable_RemovedRecords);
                    // This property is read again at every attach and detach, so it must keep
                    // returning the same value. Otherwise an update handler could be attached and
                    // never detached.
                    if (RemoveOnPrimaryRecordUpdate)
                        _PrimaryTable.UpdatedRecord -= new UpdatedRecordEventHandler(PrimaryTable_RemovedRecords);
                }
                _PrimaryTable = _Owner.GetTable(_PrimaryTableName);
                if (_PrimaryTable != null)
                {
                    _PrimaryTable.RemovedRecords += new RemovedRecordsEventHandler(PrimaryTable_RemovedRecords);
                    if (RemoveOnPrimaryRecordUpdate)
                        _PrimaryTable.UpdatedRecord += new UpdatedRecordEventHandler(PrimaryTable_RemovedRecords);
                }
                // The secondary table gets no subscriptions; it is only scanned and pruned in
                // RemoveConnectedRecords.
                _SecondaryTable = _Owner.GetTable(_SecondaryTableName);
            }
        }

        public void Dispose()
        {
            _Owner.TableInvalidated -= new TableInvalidatedEventHandler(Owner_TableInvalidated);
            _Owner.CacheMissed -= new CacheMissedEventHandler(Owner_CacheMissed);
            if (_PrimaryTable != null)
            {
                _PrimaryTable.RemovedRecords -= new RemovedRecordsEventHandler(PrimaryTable_RemovedRecords);
                if (RemoveOnPrimaryRecordUpdate)
                    _PrimaryTable.UpdatedRecord -= new UpdatedRecordEventHandler(PrimaryTable_RemovedRecords);
            }
            _PrimaryTable = null;
            _SecondaryTable = null;
        }
        /// <summary>
        /// Null or empty input returns before taking the lock. Otherwise the whole secondary table
        /// is scanned once, and each record is tested against the full primary set. For example,
        /// removing two primary records checks every secondary record against both.
        /// </summary>
        public void RemoveConnectedRecords(IEnumerable<ICachedRecord> primaryRecords)
        {
            if (primaryRecords == null || !primaryRecords.Any())
                return;
            // This is the same lock RequestTables takes, so the secondary table cannot be swapped
            // in the middle of the scan.
            lock (_Owner.SyncObject)
            {
                if (SecondaryTable == null)
                    return;
                try
                {
                    SecondaryTable.BeginRead();
                    foreach (ICachedRecord secondaryRecord in SecondaryTable.GetRecords())
                        if (RecordShouldBeRemoved(secondaryRecord, primaryRecords))
                            SecondaryTable.RemoveRecord(secondaryRecord);
                }
                finally
                {
                    // Runs even if RecordShouldBeRemoved or RemoveRecord throws, so every
                    // BeginRead is paired.
                    SecondaryTable.EndRead();
                }
            }
        }
        /// <summary>
        /// Subclass rule: true when the secondary record depends on any of the given primary
        /// records.
        /// </summary>
        protected abstract bool RecordShouldBeRemoved(IRecord secondaryRecord, IEnumerable<ICachedRecord> primaryRecordsRorRemove);

        public abstract bool RemoveOnPrimaryRecordUpdate
        {
            get;
        }

        public ICachedTable PrimaryTable
        {
            get { return _PrimaryTable; }
        }
        public ICachedTable SecondaryTable
        {
            get { return _SecondaryTable; }
        }
        public abstract ICachedRecord FindPrimaryRecordSync(ICachedRecord secondaryRecord);

        #region Private Events
        /// <summary>
        /// Raised for primary removals and, when RemoveOnPrimaryRecordUpdate is true, for updates.
        /// </summary>
        private void PrimaryTable_RemovedRecords(ICachedTable sender, IEnumerable<ICachedRecord> records)
        {
            RemoveConnectedRecords(records);
        }
        /// <summary>
        /// Re-fetches both tables whatever table name the service reports.
        /// </summary>
        private void Owner_TableInvalidated(String tableName)
        {
            RequestTables();
        }
        private void Owner_CacheMissed(String tableName)
        {
            RequestTables();
        }
        #endregion

    }
}
