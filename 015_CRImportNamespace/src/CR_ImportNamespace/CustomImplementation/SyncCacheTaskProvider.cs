/*
 * Base for providers whose background tasks fill cache tables. It listens to the caching service
 * and calls Execute when a table named in TableNames is invalidated or missed. Execute takes the
 * cache lock then the owner's lock, skips reentrant calls and providers whose symbol location is
 * absent or disabled in the options, tells tasks holding the previous tables to abort, empties the
 * table map and runs the subclass's ExecuteInternal, optionally inside profiling tasks. Subclasses
 * get tables through RequestTable, which records them for the next abort.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

using CR_ImportNamespace.Caching;
using CR_ImportNamespace.Threading;


namespace CR_ImportNamespace.CustomImplementation {
	public abstract class SyncCacheTaskProvider : BackgroundTaskProviderBase {
		/// <summary>
		/// Set while Execute runs; since the locks are reentrant on one thread, a table event
		/// raised inside ExecuteInternal reaches this flag and returns instead of nesting a pass.
		/// </summary>
		private bool _InsideExecute;
		private ICachingService _Cache;
		/// <summary>
		/// Table name to the table last returned by RequestTable; after ClearTables the names
		/// remain with null values.
		/// </summary>
		protected Hashtable _Tables = new Hashtable();
		protected IImportNamespaceOptionsProvider _OptionsProvider;
		public SyncCacheTaskProvider(IBackgroundTaskService owner, ICachingService cache, IImportNamespaceOptionsProvider optProvider, string providerName)
			: base(owner, providerName) {
			_OptionsProvider = optProvider;
			_Cache = cache;
			_Cache.TableInvalidated += new TableInvalidatedEventHandler(Cache_TableInvalidated);
			_Cache.CacheMissed += new CacheMissedEventHandler(Cache_CacheMissed);
		}
		public override void Dispose() {
			if (_Cache != null) {
				_Cache.TableInvalidated -= new TableInvalidatedEventHandler(Cache_TableInvalidated);
				_Cache.CacheMissed -= new CacheMissedEventHandler(Cache_CacheMissed);
			}
			_Cache = null;
		}
		protected ICachedTable RequestTable(string name) {
			ICachedTable table = _Cache.GetTable(name);
			_Tables[name] = table;
			return table;
		}
		private void ExecuteInternalWithProfiling() {
			// Profiling runs only when enabled in the options and a profiling service exists;
			// EndTask runs in finally even if ExecuteInternal throws.
			IProfilingTask profilingTask =
				(ImportNamespaceOptions.ProfilingEnabled && CodeRush.Profiling != null) ?
				CodeRush.Profiling.Task(string.Format("ImportNamespace : {0}.ExecuteInternal", Name)) :
				null;
			try { ExecuteInternal(); }
			finally { if (profilingTask != null) CodeRush.Profiling.EndTask(profilingTask); }
		}

		public abstract ICollection<string> TableNames { get; }

		/// <summary>
		/// Keeps every key but nulls its value, building a new hashtable instead of editing the one
		/// being enumerated.
		/// </summary>
		protected virtual void ClearTables() {
			Hashtable tables = new Hashtable();
			foreach (DictionaryEntry entry in _Tables)
				tables[entry.Key] = null;
			_Tables = tables;
		}
		/// <summary>
		/// Entries may be null when the previous pass cleared the tables without requesting them
		/// again.
		/// </summary>
		private ICollection<ICachedTable> TablesToCollection() {
			List<ICachedTable> result = new List<ICachedTable>(_Tables.Count);
			foreach (DictionaryEntry entry in _Tables)
				result.Add((ICachedTable)entry.Value);
			return result;
		}
		private void Cache_TableInvalidated(string tableName) {
			if (!TableNames.Contains(tableName))
				return;
			Execute();
		}
		private void Cache_CacheMissed(string tableName) {
			if (!TableNames.Contains(tableName))
				return;
			Execute();
		}
		public override void Execute() {
			IProfilingTask execTask = ImportNamespaceOptions.ProfilingEnabled && CodeRush.Profiling != null ?
				CodeRush.Profiling.Task(string.Format("ImportNamespace : {0}.Execute", Name)) :
				null;
			try {
				lock (_Cache.SyncObject) {
					lock (Owner.SyncObject) {
						if (_InsideExecute || !IsEnabled())
							return;
						try {
							_InsideExecute = true;
							// The abort is raised before ClearTables, so it lists the tables the
							// previous pass handed out; tasks holding any of them detach their
							// brackets.
							RaiseAbortTask(new AbortSyncCacheTaskEventArgs { InvalidatedTables = TablesToCollection() });
							ClearTables();
							ExecuteInternalWithProfiling();
						}
						finally {
							_InsideExecute = false;
						}
					}
				}
			}
			finally {
				if (execTask != null)
					CodeRush.Profiling.EndTask(execTask);
			}
		}

		public virtual bool IsEnabled() {
			// Enabled only when the options hold a symbol location named by DisplayName and it is
			// switched on.
			SymbolsLocation sl = _OptionsProvider.Options.GetLocationByName(DisplayName);
			return sl != null && sl.Enabled;
		}

		public ICachingService Cache { get { return _Cache; } }

		protected abstract void ExecuteInternal();
		public abstract BackgroundQueuePriority GetPriority();

	}

}
