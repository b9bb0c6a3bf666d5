/*
 * Central registry that hands out the cached tables, indexes and connections a host object
 * supplies, all guarded by one SyncObject that the connection and index bases also lock on.
 * Indexes and connections are requested from the host once, in the constructor. Tables are
 * requested on first GetTable and then kept by name. ReloadTable disposes a table, re-requests it
 * and raises TableInvalidated, while a table's own TableMissed is forwarded as CacheMissed.
 * Connections and indexes listen to both events and re-fetch. The service also builds storage file
 * paths and reports the cache version.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CR_ImportNamespace;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser.Diagnostics;

namespace CR_ImportNamespace.Caching
{
    public class CachingService : ICachingService
    {
        private const Int32 INT_CacheVersion = 4;
        private const String STR_StorageFileExt = ".cache";

        private ICachingServiceHost _Owner;

        /// <summary>
        /// Tables are keyed by name, indexes by their Name, and connections by the connection
        /// itself, which makes that table a set.
        /// </summary>
        private Hashtable _CachedTables;
        private Hashtable _CachedIndexes;
        private Hashtable _CachedConnections;

        public event TableInvalidatedEventHandler TableInvalidated;
        public event CacheMissedEventHandler CacheMissed;

        private Object _SyncObject = new Object();
        /// <summary>
        /// The tables map is created first because the host builds indexes and connections with
        /// this half-built service. A connection constructor, for example, calls GetTable straight
        /// away through RequestTables.
        /// </summary>
        public CachingService(ICachingServiceHost owner)
        {
            lock (SyncObject)
            {
                _Owner = owner;
                InitializeCachedTables();
                InitializeCachedIndexes();
                InitializeCachedConnections();
            }
        }

        /// <summary>
        /// Exceptions are logged, not rethrown. Indexes are not disposed here.
        /// </summary>
        public void Dispose()
        {
            try
            {
                lock (SyncObject)
                {
                    ClearCachedTables();
                    ClearCachedConnections();
                }
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }

        }
        private void InitializeCachedTables()
        {
            _CachedTables = new Hashtable();
        }
        private void InitializeCachedIndexes()
        {
            _CachedIndexes = new Hashtable();
            // A repeated index name makes Hashtable.Add throw.
            foreach (ICachedIndex index in _Owner.RequestIndexes(this))
                _CachedIndexes.Add(index.Name, index);
        }
        private void InitializeCachedConnections()
        {
            _CachedConnections = new Hashtable();
            foreach (ICachedConnection connection in _Owner.RequestConnections(this))
                _CachedConnections.Add(connection, connection);
        }

        private void ClearCachedTables()
        {
            if (_CachedTables == null)
                return;
            foreach (DictionaryEntry entry in _CachedTables)
                ((ICachedTable)entry.Value).Dispose();
            _CachedTables = null;
        }
        private void ClearCachedConnections()
        {
            if (_CachedConnections == null)
                return;
            foreach (DictionaryEntry entry in _CachedConnections)
                ((ICachedConnection)entry.Value).Dispose();
            _CachedConnections = null;
        }

        /// <summary>
        /// Callers hold SyncObject. Hashtable.Add throws if the name is already present, so
        /// GetTable checks first and ReloadTable removes the old entry first. A null from the host
        /// is not cached, so the next GetTable asks the host again.
        /// </summary>
        private ICachedTable RequestTableFromHost(String name)
        {
            ICachedTable table = _Owner.RequestTable(this, name);
            if (table == null)
                return null;
            table.TableMissed += new TableMissedEventHandler(ehTableMissed);
            _CachedTables.Add(name, table);
            return table;
        }
        /// <summary>
        /// Raised under the lock, so handlers such as RequestTables in connections run while
        /// holding it.
        /// </summary>
        private void ehTableMissed(ICachedTable table)
        {
            lock (SyncObject)
            {
                if (CacheMissed != null)
                    CacheMissed(table.Name);
            }
        }

        /// <summary>
        /// Creates the cache directory on demand. For example, the name "types" yields
        /// "types.cache" inside the host's cache location.
        /// </summary>
        public String GetStoragePath(String name)
        {
            String cacheLocation = _Owner.GetCacheLocationPath();

            if (!Directory.Exists(cacheLocation))
                Directory.CreateDirectory(cacheLocation);
            return Path.Combine(cacheLocation, name + CachingService.STR_StorageFileExt);
        }

        public int GetCacheVersion()
        {
            return INT_CacheVersion;
        }
        public ICachedTable GetTable(String name)
        {
            lock (SyncObject)
            {
                if (!_CachedTables.ContainsKey(name))
                    return RequestTableFromHost(name);
                else
                    return (ICachedTable)_CachedTables[name];
            }
        }
        public ICachedIndex GetIndex(String name)
        {
            lock (SyncObject)
            {
                // The Hashtable indexer returns null for an unknown name, so no exception is
                // raised.
                return (ICachedIndex)_CachedIndexes[name];
            }
        }
        /// <summary>
        /// The flag chooses which side of each connection to match. Matching is by table name, not
        /// by reference, so a connection still holding a replaced instance still matches. The first
        /// match in Hashtable order is returned.
        /// </summary>
        public ICachedConnection FindConnection(ICachedTable table, bool primaryTable)
        {
            if (table == null)
                return null;
            lock (SyncObject)
            {
                foreach (DictionaryEntry connectionEntry in _CachedConnections)
                {
                    ICachedConnection connection = (ICachedConnection)connectionEntry.Value;
                    if (connection != null)
                    {
                        ICachedTable anotherTable = primaryTable ? connection.PrimaryTable : connection.SecondaryTable;
                        if (anotherTable != null && anotherTable.Name == table.Name)
                            return connection;
                    }
                }
            }
            return null;
        }
        public void ReloadTable(String name)
        {
            // Profiling is used only when the option is enabled and the profiling service exists.
            // The finally block ends the task only if one was started.
            IProfilingTask profilingTask = ImportNamespaceOptions.ProfilingEnabled && (CodeRush.Profiling != null) ?
                CodeRush.Profiling.Task("ImportNamespace : CacheService.ReloadTable") : null;
            try
            {
                lock (SyncObject)
                {
                    // GetTable may fetch the table from the host here only for it to be disposed
                    // at once.
                    ICachedTable table = GetTable(name);
                    if (table != null)
                    {
                        table.Dispose();
                        _CachedTables.Remove(name);
                    }
                    table = RequestTableFromHost(name);
                    // Raised after the new table is cached, so handlers calling GetTable receive
                    // the new instance.
                    if (TableInvalidated != null)
                        TableInvalidated(name);
                }
            }
            finally
            {
                if (profilingTask != null)
                    CodeRush.Profiling.EndTask(profilingTask);
            }
        }
        public Object SyncObject
        {
            get { return _SyncObject; }
        }

        public void TriggerBuildingIndexes()
        {
            // Each index chooses async or sync building. Sync builds run entirely while the
            // service lock is held.
            lock (SyncObject)
                foreach (ICachedIndex index in _CachedIndexes.Values)
                    if (index.SupportsAsyncMode)
                        index.TriggerBuildingAsync();
                    else
                        index.TriggerBuilding();
        }
    }
}
