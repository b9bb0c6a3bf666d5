/*
 * Base for providers that scan a set of assembly paths into a pair of cached tables whose names
 * subclasses supply. ExecuteInternal loads the known assembly records keyed by path. It then
 * raises two batches inside BeginUpdate/EndUpdate on both tables: one scanning task per path, then
 * a prompt task removing records whose paths the provider no longer returns. Both batches are lazy
 * iterators. GetTasks nulls each path's entry as it is enumerated, and the removal task reads the
 * leftovers only when its delegate runs, so the scan batch must be enumerated first.
 */
using System.Collections.Generic;
using CR_ImportNamespace.Caching;
using DevExpress.CodeRush.Core;
using System.Collections;
using CR_ImportNamespace.Threading;

namespace CR_ImportNamespace.CustomImplementation
{
    public abstract class AssemblyScanningTaskProvider : SyncCacheTaskProvider
    {
        ICachedTable _AssembliesTable;
        ICachedTable _QualifiedNamesTable;

        public abstract string AssembliesTableName { get; }
        public abstract string QualifiedNamesTableName { get; }

        /// <summary>
        /// Path to AssemblyRecord for known assemblies; a null value marks a path already handed to
        /// a scanning task.
        /// </summary>
        Hashtable _Assemblies;

        public AssemblyScanningTaskProvider(IBackgroundTaskService owner, ICachingService cache, IImportNamespaceOptionsProvider optProvider, string providerName)
            : base(owner, cache, optProvider, providerName)
        {
        }

        public abstract IAssemblyPathProvider GetPathProvider();

        void ReloadAssemblies()
        {
            // Clearing the field makes AssembliesTable request the table again, so records come
            // from the current table.
            _AssembliesTable = null;
            _Assemblies = new Hashtable();
            try
            {
                AssembliesTable.BeginRead();
                foreach (AssemblyRecord record in _AssembliesTable.GetRecords())
                    _Assemblies[record.Path] = record;
            }
            finally
            {
                _AssembliesTable.EndRead();
            }
        }

        /// <summary>
        /// Yields only entries not nulled by GetTasks, i.e. cached assemblies the path provider did
        /// not return this run.
        /// </summary>
        protected virtual IEnumerable<ICachedRecord> GetUnprocessedAssemblies()
        {
            foreach (DictionaryEntry item in _Assemblies)
            {
                if (item.Value == null)
                    continue;
                AssemblyRecord record = (AssemblyRecord)item.Value;
                yield return record;
            }
        }

        /// <summary>
        /// Paths with no cached record pass a null record, and the task then creates one. Setting
        /// the entry to null marks the path as processed; for a new path it adds a null entry,
        /// which GetUnprocessedAssemblies skips.
        /// </summary>
        IEnumerable<IBackgroundTask> GetTasks(IAssemblyPathProvider pathProvider)
        {
            if (pathProvider == null)
                yield break;
            foreach (string path in pathProvider.GetPaths())
            {
                AssemblyRecord record = _Assemblies[path] as AssemblyRecord;
                IBackgroundTask task = new AssemblyScanningTask(this, record, path, _AssembliesTable, _QualifiedNamesTable);
                _Assemblies[path] = null;
                yield return task;
            }
        }

        /// <summary>
        /// The records enumerable is passed as the task argument and is only evaluated when the
        /// delegate copies it into a list.
        /// </summary>
        IEnumerable<IBackgroundTask> GetRemoveUnprocessedAssembliesTask()
        {
            IEnumerable<ICachedRecord> records = GetUnprocessedAssemblies();
            yield return new SyncCacheTask(delegate(SyncCacheTask sender, object argument)
            {
                ICachedTable assembliesTable = sender.GetAttachedTable(0);
                if (assembliesTable == null)
                    return;
                List<ICachedRecord> recordsToRemove = new List<ICachedRecord>((IEnumerable<ICachedRecord>)argument);
                assembliesTable.RemoveRecords(recordsToRemove);
            },
            records, this, _AssembliesTable);

        }

        protected ICachedTable AssembliesTable
        {
            get { return _AssembliesTable ?? (_AssembliesTable = RequestTable(AssembliesTableName)); }
        }

        protected ICachedTable QualifiedNamesTable
        {
            get { return _QualifiedNamesTable ?? (_QualifiedNamesTable = RequestTable(QualifiedNamesTableName)); }
        }

        /// <summary>
        /// With no path provider, nothing is reloaded or scheduled. The property calls here fill
        /// both table fields before GetTasks hands them to tasks.
        /// </summary>
        protected override void ExecuteInternal()
        {
            IAssemblyPathProvider pathProvider = GetPathProvider();
            if (pathProvider == null)
                return;
            ReloadAssemblies();
            try
            {
                AssembliesTable.BeginUpdate();
                QualifiedNamesTable.BeginUpdate();
                RaiseTaskAvailable(new TaskAvailableEventArgs()
                {
                    QueueMoniker = this.Name,
                    Priority = this.GetPriority(),
                    Tasks = GetTasks(pathProvider)

                });
                RaiseTaskAvailable(new TaskAvailableEventArgs()
                {
                    QueueMoniker = this.Name,
                    Priority = this.GetPriority(),
                    ExecutePromptly = true,
                    Tasks = GetRemoveUnprocessedAssembliesTask()
                });
            }
            finally
            {
                QualifiedNamesTable.EndUpdate();
                AssembliesTable.EndUpdate();
            }
        }

        /// <summary>
        /// Builds a new list on every call.
        /// </summary>
        public override ICollection<string> TableNames
        {
            get { return new List<string>(new string[]{AssembliesTableName, QualifiedNamesTableName}); }
        }

        protected override void ClearTables()
        {
            base.ClearTables();
            // Nulling the cached fields makes the next property access request the tables again.
            _AssembliesTable = null;
            _QualifiedNamesTable = null;
        }
    }
}
