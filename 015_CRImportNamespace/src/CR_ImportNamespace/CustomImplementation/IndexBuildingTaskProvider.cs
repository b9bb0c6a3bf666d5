/*
 * Queues background work that builds the "TypeNameIndex" cached index, one IndexBuildingTask per
 * table name that the index reports. ProvideTasks, which ExecuteInternal calls, queues every table
 * on this provider's own queue at Low priority. ProvideTask queues a single table instead, and it
 * borrows the queue name and priority of whichever other SyncCacheTaskProvider owns that table.
 * Both methods pass lazy iterators, so the index is only looked up when the queue enumerates the
 * tasks.
 */
using System;
using System.Collections.Generic;
using CR_ImportNamespace.Caching;
using CR_ImportNamespace.Threading;

namespace CR_ImportNamespace.CustomImplementation
{
    public class IndexBuildingTaskProvider : SyncCacheTaskProvider
    {
        #region Constants
        private const string STR_IndexName = "TypeNameIndex";
        private const string STR_DisplayName = "Bulding Index";
        #endregion

        public IndexBuildingTaskProvider(IBackgroundTaskService owner, ICachingService cache, IImportNamespaceOptionsProvider optProvider)
            : base(owner, cache, optProvider, "IndexBuildingTaskProvider")
        {
         
        }

        #region Index
        /// <summary>
        /// Copies the index's table names into a new list on each call, so callers, including the
        /// TableNames property, get a snapshot they can check with Contains.
        /// </summary>
        private ICollection<string> GetTableNamesFormIndex()
        {
            return new List<string>(Cache.GetIndex(STR_IndexName).TableNames());
        }
        #endregion
     
        #region Thread
        /// <summary>
        /// Yields exactly one task. Because this is an iterator, the index lookup waits until the
        /// consumer enumerates it.
        /// </summary>
        private IEnumerable<IBackgroundTask> GetTask(string tableName, bool invalidate)
        {
            ICachedIndex index = Cache.GetIndex(STR_IndexName);
            yield return new IndexBuildingTask(this, index, tableName, invalidate);
        }
       
        /// <summary>
        /// Passes false for invalidate, so a full pass never forces tables to be rebuilt; only
        /// ProvideTask can request invalidation.
        /// </summary>
        private IEnumerable<IBackgroundTask> GetTasks()
        {
            ICachedIndex index = Cache.GetIndex(STR_IndexName);
            foreach (string tableName in GetTableNamesFormIndex())
                yield return new IndexBuildingTask(this, index, tableName, false);
        }

        /// <summary>
        /// Returns the first other registered SyncCacheTaskProvider whose TableNames contains the
        /// table. It skips itself, because its own TableNames lists every index table and would
        /// always match. It returns null when no provider owns the table.
        /// </summary>
        private SyncCacheTaskProvider GetAppropriateProvider(string tableName)
        {
            foreach (IBackgroundTaskProvider provider in Owner.GetProviders())
            {
                SyncCacheTaskProvider cacheTaskProvider = provider as SyncCacheTaskProvider;
                if (cacheTaskProvider != null && !ReferenceEquals(cacheTaskProvider, this))
                {
                    ICollection<string> tableNames = cacheTaskProvider.TableNames;
                    if (tableNames != null && tableNames.Contains(tableName))
                        return cacheTaskProvider;
                }
            }
            return null;
        }

        public void ProvideTask(string tableName, bool invalidate)
        {
            // When an owner is found, the task goes onto the owner's queue with the owner's
            // priority, so the index rebuild for a table is queued with that table's other work.
            // For example, a table owned by a High-priority provider is rebuilt at High rather
            // than Low.
            SyncCacheTaskProvider cacheTaskProvider = GetAppropriateProvider(tableName);
            BackgroundQueuePriority priority = cacheTaskProvider != null ? cacheTaskProvider.GetPriority() : GetPriority();
            string queueMoniker = cacheTaskProvider != null ? cacheTaskProvider.Name : Name;

            RaiseTaskAvailable(new TaskAvailableEventArgs
            {
                QueueMoniker = queueMoniker,
                Priority = priority,
                Tasks = GetTask(tableName, invalidate)
            });
        }

        /// <summary>
        /// Queues a rebuild of every table currently in the index, all on this provider's queue at
        /// Low priority.
        /// </summary>
        public void ProvideTasks()
        {
            RaiseTaskAvailable(new TaskAvailableEventArgs
            {
                QueueMoniker = Name,
                Priority = GetPriority(),
                Tasks = GetTasks()
            });
        }
      
        public override string DisplayName
        {
            get { return STR_DisplayName; }
        }

        public override ICollection<string> TableNames
        {
            get { return GetTableNamesFormIndex(); }
        }
        #endregion

        protected override void ExecuteInternal()
        {
            ProvideTasks();
        }

        public override BackgroundQueuePriority GetPriority()
        {
            return BackgroundQueuePriority.Low;
        }
    }
}
