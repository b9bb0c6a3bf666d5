/*
 * Base for an index built over one or more named cached tables, which a subclass fills record by
 * record. Table names are fixed at construction and start mapped to null. RequestTable fetches
 * each table lazily from the caching service and subscribes to its add, remove and dispose events,
 * so new records are indexed and removed ones invalidated as they happen. When the service reports
 * a table invalidated or missed, that table is unsubscribed, reset to null and its part of the
 * index rebuilt, asynchronously if the subclass supports it. Building locks the service's
 * SyncObject before the index's own.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CR_ImportNamespace.Caching
{
    public abstract class CachedIndexBase : ICachedIndex
    {
        private String _Name;
        private ICachingService _Owner;
        /// <summary>
        /// Maps each table name to its fetched table. An entry is null until first fetched and
        /// again after invalidation.
        /// </summary>
        private Hashtable _AttachedTables;

        public CachedIndexBase(ICachingService owner, String indexName, params String[] tableNames)
        {
            _Name = indexName;
            _Owner = owner;
            _Owner.TableInvalidated += new TableInvalidatedEventHandler(Owner_TableInvalidated);
            _Owner.CacheMissed += new CacheMissedEventHandler(Owner_CacheMissed);
            _AttachedTables = new Hashtable();
            // Hashtable.Add throws on a repeated name. With no names the index has no parts, and
            // TriggerBuilding does nothing.
            foreach (String tableName in tableNames)
                _AttachedTables.Add(tableName, null);
        }

        private void Owner_TableInvalidated(String tableName)
        {
            HandleTableInvalidated(tableName);
        }
        private void Owner_CacheMissed(String tableName)
        {
            HandleTableInvalidated(tableName);
        }

        /// <summary>
        /// An add event from a table that is not currently held in the map throws instead of
        /// indexing the record.
        /// </summary>
        private void table_AddedNewRecord(ICachedTable sender, IRecord record)
        {
            if (!_AttachedTables.ContainsValue(sender))
                throw new InvalidOperationException();
            BuildRecordIndex(sender, record);
        }
        /// <summary>
        /// Each removed record is passed to the subclass separately.
        /// </summary>
        private void table_RemovedRecords(ICachedTable sender, IEnumerable<ICachedRecord> records)
        {
            foreach (ICachedRecord record in records)
                InvalidateRecordIndex(record);
        }
        /// <summary>
        /// Only unsubscribes. The map entry is left as is until HandleTableInvalidated resets it.
        /// </summary>
        private void table_TableDisposed(ICachedTable sender)
        {
            sender.AddedNewRecord -= new AddedNewRecordEventHandler(table_AddedNewRecord);
            sender.RemovedRecords -= new RemovedRecordsEventHandler(table_RemovedRecords);
            sender.TableDisposed -= new TableDisposedEventHandler(table_TableDisposed);
        }
        /// <summary>
        /// The service raises these events for every table, so names this index does not use are
        /// ignored.
        /// </summary>
        private void HandleTableInvalidated(String tableName)
        {
            if (!_AttachedTables.ContainsKey(tableName))
                return;
            ICachedTable table = (ICachedTable)_AttachedTables[tableName];
            if (table != null)
            {
                table.AddedNewRecord -= new AddedNewRecordEventHandler(table_AddedNewRecord);
                table.RemovedRecords -= new RemovedRecordsEventHandler(table_RemovedRecords);
                table.TableDisposed -= new TableDisposedEventHandler(table_TableDisposed);
            }
            // Resetting the entry to null makes the next RequestTable fetch and subscribe afresh.
            _AttachedTables[tableName] = null;
            if (SupportsAsyncMode)
                RebuildIndexPartAsync(tableName, true);
            else
                RebuildIndexPart(tableName, true);
        }
        /// <summary>
        /// Returns silently if the table is missing, or if no connection has it as its secondary
        /// table, so such a table is never indexed. The connection's primary table is held open for
        /// reading alongside, in case BuildRecordIndex consults it.
        /// </summary>
        protected void BuildIndexPart(String tableName)
        {
            ICachedTable table = RequestTable(tableName);
            if (table == null)
                return;
            // The service lock comes before the index lock, the same order RebuildIndexPart uses.
            lock (table.Owner.SyncObject)
                lock (_SyncObject)
                {
                    ICachedConnection connection = Owner.FindConnection(table, false);
                    if (connection == null || connection.PrimaryTable == null)
                        return;
                    try
                    {
                        table.BeginRead();
                        connection.PrimaryTable.BeginRead();
                        foreach (IRecord record in table.GetRecords(true))
                            BuildRecordIndex(table, record);
                    }
                    finally
                    {
                        table.EndRead();
                        connection.PrimaryTable.EndRead();
                    }
                }
        }

        /// <summary>
        /// An unknown name throws because the name set never changes after construction. A null
        /// fetch result is stored and fetched again on the next call, and it is subscribed only
        /// when non-null.
        /// </summary>
        protected ICachedTable RequestTable(String name)
        {
            if (!_AttachedTables.ContainsKey(name))
                throw new InvalidOperationException();
            ICachedTable table = (ICachedTable)_AttachedTables[name];
            if (table != null)
                return table;
            table = _Owner.GetTable(name);
            _AttachedTables[name] = table;
            if (table != null)
            {
                table.AddedNewRecord += new AddedNewRecordEventHandler(table_AddedNewRecord);
                table.RemovedRecords += new RemovedRecordsEventHandler(table_RemovedRecords);
                table.TableDisposed += new TableDisposedEventHandler(table_TableDisposed);
            }
            return table;
        }

        public IEnumerable<String> TableNames()
        {
            List<String> names = new List<string>();
            foreach (String name in _AttachedTables.Keys)
                names.Add(name);
            return names;
        }

        public void RebuildIndexPart(String tableName, bool needInvalidate)
        {
            ICachedTable table = RequestTable(tableName);
            // Without a table there is no service lock, so the index lock is taken twice. Monitor
            // locks are reentrant, so the nested lock still succeeds.
            Object serviceLock = table != null ? (Object)table.Owner.SyncObject : SyncObject;
            lock (serviceLock)
            lock (SyncObject)
            {
                // True clears the existing entries before building. TriggerBuilding passes false
                // and builds on top of whatever is already there.
                if (needInvalidate)
                    InvalidateIndexPart(tableName);
                BuildIndexPart(tableName);
            }
        }
        public void TriggerBuilding()
        {
            foreach (String tableName in TableNames())
                RebuildIndexPart(tableName, false);
        }
        public void TriggerBuildingAsync()
        {
            foreach (String tableName in TableNames())
                RebuildIndexPartAsync(tableName, false);
        }
        public String Name
        {
            get { return _Name; }
        }
        public ICachingService Owner
        {
            get { return _Owner; }
        }
        /// <summary>
        /// Subclass hook that drops every entry derived from the named table.
        /// </summary>
        protected abstract void InvalidateIndexPart(String tableName);
        protected abstract void InvalidateRecordIndex(ICachedRecord record);
        /// <summary>
        /// Subclass hook that adds one record from the given table to the index.
        /// </summary>
        protected abstract void BuildRecordIndex(ICachedTable sender, IRecord record);

        public abstract bool SupportsAsyncMode
        {
            get;
        }
        /// <summary>
        /// Subclass hook for the asynchronous rebuild, used when SupportsAsyncMode is true.
        /// </summary>
        public abstract void RebuildIndexPartAsync(String tableName, bool invalidate);
        /// <summary>
        /// A field initializer, so the lock exists before any constructor code runs.
        /// </summary>
        private Object _SyncObject = new Object();
        public Object SyncObject
        {
            get { return _SyncObject; }
        }
    }
}
