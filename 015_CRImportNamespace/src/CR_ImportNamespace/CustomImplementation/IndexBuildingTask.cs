/*
 * Background task that rebuilds one table's part of a cached index, optionally invalidating it
 * first. It attaches no tables; the index itself supplies the locking.
 */
using CR_ImportNamespace.Threading;
using CR_ImportNamespace.Caching;

namespace CR_ImportNamespace.CustomImplementation
{
    public class IndexBuildingTask: SyncCacheTaskBase
    {
        bool _Invalidate;
        string _TableName;
        ICachedIndex _CachedIndex;
        public IndexBuildingTask(IBackgroundTaskProvider owner, ICachedIndex cachedIndex, string tableName, bool invalidate): base(owner, new ICachedTable[0])
        {
            _Invalidate = invalidate;
            _TableName = tableName;
            _CachedIndex = cachedIndex;
        }
        #region IBackgroundTask Members

        public override void Execute()
        {
            // Locks the index owner before the index.
            lock (_CachedIndex.Owner.SyncObject)
            lock (_CachedIndex.SyncObject)
            {
                _CachedIndex.RebuildIndexPart(_TableName, _Invalidate);
            }
        }

        #endregion
    }
}
