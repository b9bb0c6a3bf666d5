/*
 * Runs a single import-namespace service that, when options enable it, owns a caching service and
 * a background task service and answers type-name lookups with import items. InitializeService
 * loads options, creates the instance and calls RunAllServices, which builds the cache and task
 * service with this object as their host. The host methods describe the named tables, the one
 * type-name index, the connections and the task providers. Editor events for documents, projects
 * and the solution keep the framework tables and the set of project paths current. The cache's
 * SyncObject guards shutdown, framework reloads and lookups, and the static _Instance is the one
 * live service or null.
 */
using System;
using System.Collections.Generic;
using CR_ImportNamespace.Caching;
using CR_ImportNamespace.CustomImplementation;
using CR_ImportNamespace.Threading;
using CR_ImportNamespace.UI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.CodeRush.StructuralParser.Diagnostics;
using DevExpress.CodeRush.Common;
using FrameworkHelper = CR_ImportNamespace.CustomImplementation.FrameworkHelper;

namespace CR_ImportNamespace {
	/// <summary>
	/// Acts as host for both services and as the options provider for task providers; at most one
	/// instance is reachable through the static Instance property.
	/// </summary>
	public class ImportNamespace : IImportNamespace, ICachingServiceHost, IDisposable, IBackgroundTaskServiceHost, IImportNamespaceOptionsProvider {
		/// <summary>
		/// Table names come in pairs: a location table (assemblies or projects) and its
		/// qualified-names table, linked one to one in RequestConnections.
		/// </summary>
		public const string STR_FrameworkAssemblies = "FrameworkAssemblies";
		public const string STR_FrameworkQualifiedNames = "FrameworkQualifiedNames";
		
		public const string STR_GacAssemblies = "GacAssemblies";
		public const string STR_GacQualifiedNames = "GacQualifiedNames";

		public const string STR_Projects = "Projects";
		public const string STR_ProjectQualifiedNames = "ProjectQualifiedNames";
		
		public const string STR_ProjectReferences = "ProjectReferences";
		public const string STR_ProjectReferencesQualifiedNames = "ProjectReferencesQualifiedNames";

		public const string STR_CustomAssemblies = "CustomAssemblies";
		public const string STR_CustomQualifiedNames = "CustomQualifiedNames";

		/// <summary>
		/// STR_IndexBuildingTaskProvider is compared with provider names in
		/// _TaskService_TaskProcessed to keep the "Scanning " prefix off index-building progress.
		/// </summary>
		public const string STR_TypeNameIndex = "TypeNameIndex";
		public const string STR_FrameworkTaskProvider = "FrameworkTaskProvider";
		public const string STR_ProjectTaskProvider = "ProjectTaskProvider";
		public const string STR_ProjectReferencesTaskProvider = "ProjectReferencesTaskProvider";
		public const string STR_GacAssembliesTaskProvider = "GacAssembliesTaskProvider";
		public const string STR_CustomTaskProvider = "CustomTaskProvider";
		public const string STR_IndexBuildingTaskProvider = "IndexBuildingTaskProvider";

		/// <summary>
		/// Null while the feature is disabled or after FinalizeService; replaced on restart, so
		/// callers should not hold an old reference.
		/// </summary>
		static IImportNamespace _Instance;
		/// <summary>
		/// Assigned as a side effect when RequestConnections is enumerated, and stays null until
		/// the enumeration passes the project connection; TypeNameIndex_ValidateRecord depends on
		/// it.
		/// </summary>
		ICachedConnection _ProjectToTypeConnection;
		/// <summary>
		/// Full names of all projects in the active solution, replaced wholesale on every project
		/// or solution event.
		/// </summary>
		HashSet<string> _ProjectPaths;

		internal static void SetInstance(IImportNamespace instance) {
			_Instance = instance;
		}
		public static IImportNamespace Instance {
			get { return _Instance; }
		}
		/// <summary>
		/// Does nothing if an instance already exists. When disabled it creates no instance but
		/// still subscribes to OptionsChanged, so turning the option on later starts the service
		/// through HandleEnabledChanged.
		/// </summary>
		public static void InitializeService(ImportNamespaceState savedPreviousState = null) {
			if(_Instance != null)
				return;
			ImportNamespaceOptions options = ImportNamespaceOptions.Load();
			if(options.Enabled) {
				ImportNamespace instance = new ImportNamespace(options);
				_Instance = instance;
				// Set before RunAllServices because TriggerBuildingIndexes reads it to decide
				// whether a saved index can replace a full build.
				instance._SavedPreviousState = savedPreviousState;
				instance.RunAllServices();
			}
			EventNexus.OptionsChanged += new OptionsChangedEventHandler(EventNexus_OptionsChanged);
		}
		/// <summary>
		/// Unsubscribes from option changes first, then disposes and clears the instance; a later
		/// InitializeService subscribes again.
		/// </summary>
		public static void FinalizeService() {
			EventNexus.OptionsChanged -= new OptionsChangedEventHandler(EventNexus_OptionsChanged);
			if(_Instance == null)
				return;
			_Instance.Dispose();
			_Instance = null;
		}
		public void Dispose() {
			StopAllServices();
		}
		/// <summary>
		/// Empty until first computed; its hash becomes part of the framework table names in
		/// RequestTable.
		/// </summary>
		string _LastTargetFrameworkMoniker = string.Empty;
		public ImportNamespace(ImportNamespaceOptions options) {
			_Options = options;
		}
		/// <summary>
		/// StopAllServices returns at once when _Cache is null, so the finalizer does nothing after
		/// an explicit Dispose.
		/// </summary>
		~ImportNamespace() {
			StopAllServices();
		}

		/// <summary>
		/// The cache is created first because UpdateProjectPaths and TriggerBuildingIndexes both
		/// read its type-name index.
		/// </summary>
		void RunAllServices() {
			_Cache = new CachingService(this);
			_TaskService = new BackgroundTaskService(this);
			_TaskService.QueueIsEmpty += new DefaultHandler(_TaskService_QueueIsEmpty);
			_TaskService.TaskAvailable += new DefaultHandler(_TaskService_TaskAvailable);
			_TaskService.TaskProcessed += new TaskProcessedHandler(_TaskService_TaskProcessed);
			EventNexus.DocumentActivated += new DocumentEventHandler(EventNexus_DocumentActivated);
			EventNexus.ProjectAdded += new ProjectHandler(EventNexus_ProjectAdded);
			EventNexus.ProjectRemoved += new ProjectHandler(EventNexus_ProjectRemoved);
			EventNexus.ProjectRenamed += new ProjectRenamedHandler(EventNexus_ProjectRenamed);
			EventNexus.SolutionParsed += new EventHandler(EventNexus_SolutionParsed);
			UpdateProjectPaths();
			TriggerBuildingIndexes();
		}
		/// <summary>
		/// Runs at most once: the first call nulls _Cache under its lock, and later calls return at
		/// the null check. Handlers are detached after the task service is disposed.
		/// </summary>
		void StopAllServices() {
			if(_Cache == null)
				return;
			lock(_Cache.SyncObject) {
				if(_Cache != null)
					_Cache.Dispose();
				_Cache = null;
				if(_TaskService != null) {
					_TaskService.Dispose();
					_TaskService.QueueIsEmpty -= new DefaultHandler(_TaskService_QueueIsEmpty);
					_TaskService.TaskAvailable -= new DefaultHandler(_TaskService_TaskAvailable);
					_TaskService.TaskProcessed -= new TaskProcessedHandler(_TaskService_TaskProcessed);
				}
				_TaskService = null;
				EventNexus.DocumentActivated -= new DocumentEventHandler(EventNexus_DocumentActivated);
				EventNexus.ProjectAdded -= new ProjectHandler(EventNexus_ProjectAdded);
				EventNexus.ProjectRemoved -= new ProjectHandler(EventNexus_ProjectRemoved);
				EventNexus.ProjectRenamed -= new ProjectRenamedHandler(EventNexus_ProjectRenamed);
				EventNexus.SolutionParsed -= new EventHandler(EventNexus_SolutionParsed);
			}
		}

		/// <summary>
		/// A restored index skips the full build; otherwise the cache builds all indexes.
		/// </summary>
		void TriggerBuildingIndexes() {
			if(RestoreIndexesFromState())
				return;
			_Cache.TriggerBuildingIndexes();
		}
		/// <summary>
		/// The saved index is handed over once and then cleared from the state object. True is
		/// returned whenever the state held an index, so no build is triggered in that case.
		/// </summary>
		bool RestoreIndexesFromState() {
			if(_SavedPreviousState == null)
				return false;
			if(_SavedPreviousState.TypeNameIndex == null)
				return false;
			TypeNameIndex index = _Cache.GetIndex(STR_TypeNameIndex) as TypeNameIndex;
			if(index != null) {
				index.IndexByName = _SavedPreviousState.TypeNameIndex;
				_SavedPreviousState.TypeNameIndex = null;
			}
			return true;
		}
		/// <summary>
		/// Reads the active project's moniker only while the cached value is empty, using an empty
		/// project name when no project is active. The hash is printed as hex, for example 255
		/// gives "FF" and -1 gives "FFFFFFFF". An empty moniker yields an empty string, which makes
		/// RequestTable return null for both framework tables.
		/// </summary>
		string GetTargetFrameworkMonikerHash() {
			if(string.IsNullOrEmpty(_LastTargetFrameworkMoniker)) {
				Project activeProject = CodeRush.Project.Active;
				string name = activeProject != null ? activeProject.Name : string.Empty;
				_LastTargetFrameworkMoniker = FrameworkHelper.GetTargetFrameworkMonikerPropertyValue(name);
			}
			if(string.IsNullOrEmpty(_LastTargetFrameworkMoniker))
				return string.Empty;
			int hash = _LastTargetFrameworkMoniker.GetHashCode();
			return string.Format("{0:X}", hash);
		}
		/// <summary>
		/// Does nothing after shutdown or when the project's moniker equals the last one. On a
		/// change it stores the new moniker and reloads both framework tables under the cache lock,
		/// so framework table names built from the moniker hash follow the new framework.
		/// </summary>
		void UpdateFrameworkCacheIfNeed(string projectName) {
			if(_TaskService == null || _Cache == null)
				return;
			string targetFrameworkPath = FrameworkHelper.GetTargetFrameworkMonikerPropertyValue(projectName);
			if(_LastTargetFrameworkMoniker == targetFrameworkPath)
				return;
			// Profiling is used only when the option is on and a profiler exists; the task is
			// always ended in the finally block.
			IProfilingTask task = ImportNamespaceOptions.ProfilingEnabled && (CodeRush.Profiling != null) ? CodeRush.Profiling.Task("ImportNamespace : UpdateFrameworkCacheIfNeed") : null;
			try {
				lock(_Cache.SyncObject) {
					_LastTargetFrameworkMoniker = targetFrameworkPath;
					_Cache.ReloadTable(STR_FrameworkAssemblies);
					_Cache.ReloadTable(STR_FrameworkQualifiedNames);
				}
			}
			finally {
				if(task != null)
					CodeRush.Profiling.EndTask(task);
			}
		}
		/// <summary>
		/// Duplicate project names collapse in the set. The project part of the index is then
		/// rebuilt so that TypeNameIndex_ValidateRecord checks records against the new set.
		/// </summary>
		void UpdateProjectPaths() {
			_ProjectPaths = new HashSet<string>();
			foreach(ProjectElement project in CodeRush.Source.ActiveSolution.AllProjects)
				_ProjectPaths.Add(project.FullName);
			((TypeNameIndex)_Cache.GetIndex(STR_TypeNameIndex)).RebuildIndexPartAsync(STR_ProjectQualifiedNames, true);
		}

		/// <summary>
		/// Cuts the generic arity suffix, for example "List`1" becomes "List"; a name without a
		/// backtick is returned unchanged.
		/// </summary>
		static string GetValidName(string name) {
			string result = name;
			int tildaIndex = result.IndexOf('`');
			if(tildaIndex < 0)
				return result;
			return result.Substring(0, tildaIndex);
		}
		/// <summary>
		/// With an alias the record's own name is used. Otherwise a type directly in a namespace
		/// keeps its name, while a nested type uses GetNameWithParent(false); in both cases the
		/// backtick suffix is removed.
		/// </summary>
		string GetTypeName(bool useAlias, QualifiedNamesRecord nameRecord, QualifiedNamesRecord parentRecord) {
			if(useAlias)
				return nameRecord.Name;
			else
				return GetValidName(parentRecord.IsNamespace ? nameRecord.Name : nameRecord.GetNameWithParent(false));
		}
		/// <summary>
		/// parentRecord is not used; alias mode differs only in using GetNameWithParent(true) in
		/// place of the record's namespace.
		/// </summary>
		string GetNamespace(bool useAlias, QualifiedNamesRecord nameRecord, QualifiedNamesRecord parentRecord) {
			if(useAlias)
				return nameRecord.GetNameWithParent(true);
			else
				return nameRecord.GetNamespace();
		}
		/// <summary>
		/// Holds the table's read lock while the connection resolves the assembly or project that
		/// holds the namespace; EndRead runs in finally even when a lookup throws.
		/// </summary>
		ImportNamespaceItem CreateItemForNamespace(QualifiedNamesRecord nameRecord) {
			ICachedTable table = nameRecord.Table;
			try {
				table.BeginRead();
				ITypeLocationRecord locationRecord = (ITypeLocationRecord)_Cache.FindConnection(table, false).FindPrimaryRecordSync(nameRecord);
				return new ImportNamespaceItem() {
					UseAlias = false,
					IsNamespaceItem = true,
					TypeName = string.Empty,
					Namespace = nameRecord.Name,
					ReferenceName = locationRecord.ReferenceName,
					ReferencePath = locationRecord.ReferencePath,
					IsProjectReference = locationRecord is ProjectRecord,
					Location = nameRecord.Table != null ? nameRecord.Table.Name : string.Empty,
					Xmlns = locationRecord.GetXmlns(nameRecord.Name)
				};
			}
			finally {
				table.EndRead();
			}
		}
		/// <summary>
		/// UseAlias is set only for nested types, meaning the parent is not a namespace, and only
		/// when the option asks for it. Xmlns is always looked up with the non-alias namespace,
		/// whatever UseAlias is.
		/// </summary>
		ImportNamespaceItem CreateItemForType(QualifiedNamesRecord nameRecord) {
			ICachedTable table = nameRecord.Table;
			try {
				table.BeginRead();
				QualifiedNamesRecord parentRecord = (QualifiedNamesRecord)table.GetRecord(nameRecord.ParentKey);
				ITypeLocationRecord locationRecord = (ITypeLocationRecord)_Cache.FindConnection(table, false).FindPrimaryRecordSync(nameRecord);
				ImportNamespaceItem item = new ImportNamespaceItem();
				item.IsNamespaceItem = false;
				item.UseAlias = _Options.UseAliasForNestedType && (!parentRecord.IsNamespace);
				item.TypeName = GetTypeName(item.UseAlias, nameRecord, parentRecord);
				item.Namespace = GetNamespace(item.UseAlias, nameRecord, parentRecord);
				item.ReferenceName = locationRecord.ReferenceName;
				item.ReferencePath = locationRecord.ReferencePath;
				item.IsProjectReference = locationRecord is ProjectRecord;
				item.Location = nameRecord.Table != null ? nameRecord.Table.Name : string.Empty;
				item.Xmlns = locationRecord.GetXmlns(GetNamespace(false, nameRecord, parentRecord));
				return item;
			}
			finally {
				table.EndRead();
			}
		}
		/// <summary>
		/// Only records from the project qualified-names table are filtered; all others pass. A
		/// project type is kept only if its project path is still in _ProjectPaths, so types of
		/// removed projects drop out of lookups.
		/// </summary>
		internal static bool TypeNameIndex_ValidateRecord(QualifiedNamesRecord nameRecord) {
			if(nameRecord.Table == null || nameRecord.Table.Name != STR_ProjectQualifiedNames)
				return true;
			ImportNamespace instance = (ImportNamespace)_Instance;
			ITypeLocationRecord locationRecord = (ITypeLocationRecord)instance._ProjectToTypeConnection.FindPrimaryRecordSync(nameRecord);
			return instance._ProjectPaths.Contains(locationRecord.ReferencePath);
		}
		public string GetCacheLocationPath() {
			return Options.GetCacheLocationPath();
		}
		ICachingService _Cache;
		/// <summary>
		/// The second argument is the table's name and the third its storage name. They match for
		/// all tables except the framework ones, which append the moniker hash, for example
		/// "FrameworkAssemblies" plus "FF", so each target framework keeps its own stored tables.
		/// Unknown names return null.
		/// </summary>
		public ICachedTable RequestTable(ICachingService owner, string name) {
			if(name == STR_Projects)
				return new CachedTable<ProjectRecord>(owner, STR_Projects, STR_Projects);
			if(name == STR_ProjectQualifiedNames)
				return new CachedTable<QualifiedNamesRecord>(owner, STR_ProjectQualifiedNames, STR_ProjectQualifiedNames);
			if(name == STR_CustomAssemblies)
				return new CachedTable<AssemblyRecord>(owner, STR_CustomAssemblies, STR_CustomAssemblies);
			if(name == STR_CustomQualifiedNames)
				return new CachedTable<QualifiedNamesRecord>(owner, STR_CustomQualifiedNames, STR_CustomQualifiedNames);
			if(name == STR_GacAssemblies)
				return new CachedTable<AssemblyRecord>(owner, STR_GacAssemblies, STR_GacAssemblies);
			if(name == STR_GacQualifiedNames)
				return new CachedTable<QualifiedNamesRecord>(owner, STR_GacQualifiedNames, STR_GacQualifiedNames);
			if(name == STR_ProjectReferences)
				return new CachedTable<AssemblyRecord>(owner, STR_ProjectReferences, STR_ProjectReferences);
			if(name == STR_ProjectReferencesQualifiedNames)
				return new CachedTable<QualifiedNamesRecord>(owner, STR_ProjectReferencesQualifiedNames, STR_ProjectReferencesQualifiedNames);
			string frameworkHash = GetTargetFrameworkMonikerHash();
			if(string.IsNullOrEmpty(frameworkHash))
				return null;
			if(name == STR_FrameworkAssemblies)
				return new CachedTable<AssemblyRecord>(owner, STR_FrameworkAssemblies, STR_FrameworkAssemblies + frameworkHash);
			if(name == STR_FrameworkQualifiedNames)
				return new CachedTable<QualifiedNamesRecord>(owner, STR_FrameworkQualifiedNames, STR_FrameworkQualifiedNames + frameworkHash);
			return null;
		}
		/// <summary>
		/// Yields one index spanning all five qualified-names tables, with
		/// TypeNameIndex_ValidateRecord as its record filter.
		/// </summary>
		public IEnumerable<ICachedIndex> RequestIndexes(ICachingService owner) {
			yield return new TypeNameIndex(owner, STR_TypeNameIndex, new string[]{
				STR_FrameworkQualifiedNames,
				STR_GacQualifiedNames,
				STR_ProjectQualifiedNames,
				STR_ProjectReferencesQualifiedNames,
				STR_CustomQualifiedNames
			}) { ValidateRecord = TypeNameIndex_ValidateRecord };
		}
		/// <summary>
		/// Each connection maps a location table to its qualified-names table; CreateItemFor
		/// methods use them to find a record's assembly or project.
		/// </summary>
		public IEnumerable<ICachedConnection> RequestConnections(ICachingService owner) {
			yield return new LocationToTypeConnection(owner, STR_FrameworkAssemblies, STR_FrameworkQualifiedNames);
			yield return new LocationToTypeConnection(owner, STR_GacAssemblies, STR_GacQualifiedNames);
			yield return _ProjectToTypeConnection = new LocationToTypeConnection(owner, STR_Projects, STR_ProjectQualifiedNames);
			yield return new LocationToTypeConnection(owner, STR_ProjectReferences, STR_ProjectReferencesQualifiedNames);
			yield return new LocationToTypeConnection(owner, STR_CustomAssemblies, STR_CustomQualifiedNames);
		}
		public ICachingService CacheService {
			get { return _Cache; }
		}

		/// <summary>
		/// Yields six providers, one per table source plus one for index building; each gets the
		/// current cache.
		/// </summary>
		public IEnumerable<IBackgroundTaskProvider> RequestTaskProviders(IBackgroundTaskService owner) {
			yield return new FrameworkTaskProvider(owner, _Cache, this);
			yield return new GacAssembliesTaskProvider(owner, _Cache, this);
			yield return new ProjectTaskProvider(owner, _Cache, (IImportNamespaceOptionsProvider)this);
			yield return new ProjectReferencesTaskProvider(owner, _Cache, this);
			yield return new CustomSymbolsTaskProvider(owner, _Cache, this);
			yield return new IndexBuildingTaskProvider(owner, _Cache, this);
		}
		IBackgroundTaskService _TaskService;
		public IBackgroundTaskService TaskService {
			get { return _TaskService; }
		}

		ImportNamespaceOptions _Options;
		public ImportNamespaceOptions Options {
			get { return _Options; }
		}

		ImportNamespaceState _SavedPreviousState;

		/// <summary>
		/// Progress is shown only when status-bar notifications are enabled; a null task service
		/// means shutdown, so any progress display is closed.
		/// </summary>
		void _TaskService_TaskAvailable() {
			if(!Options.EnableNotificationsInTheStatusBar)
				return;
			if(_TaskService == null) {
				ScanningProgressVisualizer.ProcessingFinished();
				return;
			}
			ScanningProgressVisualizer.ProcessingStarted(_TaskService.TaskCount, string.Empty);
		}
		void _TaskService_QueueIsEmpty() {
			ScanningProgressVisualizer.ProcessingFinished();
		}
		/// <summary>
		/// The task service is copied to a local so that shutdown nulling the field between the
		/// check and the calls cannot cause a null dereference. A provider named "Projects" would
		/// be reported as "Scanning Projects".
		/// </summary>
		void _TaskService_TaskProcessed(IBackgroundTask task, string queueMoniker) {
			if(!Options.EnableNotificationsInTheStatusBar)
				return;
			IBackgroundTaskService taskService = _TaskService;
			if(taskService == null)
				return;
			IBackgroundTaskProvider provider = taskService.GetProvider(queueMoniker);
			if(provider == null)
				return;
			string taskName = provider.DisplayName;
			if(provider.Name != STR_IndexBuildingTaskProvider)
				taskName = "Scanning " + taskName;
			ScanningProgressVisualizer.ItemProcessed(taskService.TaskCount, taskName);
		}

		/// <summary>
		/// Starts a fresh instance, with no saved state, when the option becomes enabled, and
		/// disposes the instance when it becomes disabled.
		/// </summary>
		static void HandleEnabledChanged(ImportNamespaceOptions options) {
			if(_Instance == null && options.Enabled) {
				ImportNamespace instance = new ImportNamespace(options);
				_Instance = instance;
				instance.RunAllServices();
				return;
			}
			if(_Instance != null && !options.Enabled) {
				_Instance.Dispose();
				_Instance = null;
			}
		}
		static void HandleEnabledNotificationChanged(ImportNamespaceOptions options) {
			if(!options.EnableNotificationsInTheStatusBar)
				ScanningProgressVisualizer.ProcessingFinished();
		}
		/// <summary>
		/// Compares the running instance's options with the new ones and restarts only when the
		/// cache path or symbol locations differ. The old cache is cleared after the services stop,
		/// and InitializeService in finally restarts even if clearing fails. FinalizeService has
		/// already unsubscribed, so the restart leaves a single OptionsChanged subscription.
		/// </summary>
		static void HandleCacheAndSymbolsLocationChanged(ImportNamespaceOptions options) {
			if(_Instance == null)
				return;
			bool regenerateCache = false;
			if(_Instance.Options.GetCacheLocationPath() != options.GetCacheLocationPath())
				regenerateCache = true;
			if(!_Instance.Options.SymbolsLocationIsEqualTo(options.SymbolsLocationList))
				regenerateCache = true;
			if(!regenerateCache)
				return;
			try {
				ImportNamespaceOptions oldOptions = _Instance.Options;
				FinalizeService();
				oldOptions.ClearCache();
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
			finally {
				InitializeService();
			}
		}
		/// <summary>
		/// Reacts only when this feature's options page changed. An instance just started by
		/// HandleEnabledChanged already has the new options, so the location check finds no
		/// difference. The new options are then stored on whichever instance remains.
		/// </summary>
		static void EventNexus_OptionsChanged(OptionsChangedEventArgs ea) {
			if(!ea.OptionsPages.Contains(typeof(OptImportNamespace)))
				return;
			ImportNamespaceOptions options = ImportNamespaceOptions.Load();
			HandleEnabledChanged(options);
			HandleEnabledNotificationChanged(options);
			HandleCacheAndSymbolsLocationChanged(options);
			if(_Instance != null)
				((ImportNamespace)_Instance)._Options = options;
		}
		/// <summary>
		/// A null document passes a null project name to the moniker lookup.
		/// </summary>
		void EventNexus_DocumentActivated(DocumentEventArgs ea) {
			string projectName = ea.Document != null ? ea.Document.ProjectName : null;
			UpdateFrameworkCacheIfNeed(projectName);
		}
		void EventNexus_ProjectAdded(EnvDTE.Project project) {
			UpdateProjectPaths();
		}
		void EventNexus_ProjectRemoved(EnvDTE.Project project) {
			UpdateProjectPaths();
		}
		void EventNexus_ProjectRenamed(EnvDTE.Project project, string oldName) {
			UpdateProjectPaths();
		}
		/// <summary>
		/// Every project and solution event rebuilds the whole path set and the project part of the
		/// index.
		/// </summary>
		void EventNexus_SolutionParsed(object sender, EventArgs e) {
			UpdateProjectPaths();
		}
		public string TargetFrameworkMoniker {
			get { return _LastTargetFrameworkMoniker; }
		}

		/// <summary>
		/// Runs lazily, and the cache lock is held from the first MoveNext until the enumeration
		/// ends or is disposed, so callers should finish enumerating promptly. Namespace records
		/// are always returned; type records only when public.
		/// </summary>
		public IEnumerable<ImportNamespaceItem> GetImportNamespaceItems(string typeName) {
			QualifiedNamesRecord nameRecord;
			object syncRoot = _Cache.SyncObject;
			lock(syncRoot) {
				IEnumerable<ICachedRecord> records = ((TypeNameIndex)_Cache.GetIndex(STR_TypeNameIndex)).GetIndexedRecords(typeName);
				if(records == null)
					yield break;
				foreach(QualifiedNamesRecord baseRecord in records) {
					nameRecord = baseRecord;
					if(nameRecord.IsNamespace) {
						yield return CreateItemForNamespace(nameRecord);
						continue;
					}
					if(nameRecord.Visibility == Visibility.Public)
						yield return CreateItemForType(nameRecord);
				}
			}
		}
		/// <summary>
		/// True while the task service still has unprocessed tasks.
		/// </summary>
		public bool ScanningInProgress {
			get { return _TaskService.HasUnprocessedTasks; }
		}

		/// <summary>
		/// Returns oldState unchanged when no instance runs; otherwise snapshots the index's name
		/// map, or null, for a later InitializeService to restore.
		/// </summary>
		public static ImportNamespaceState GetState(ImportNamespaceState oldState) {
			if(_Instance == null)
				return oldState;
			TypeNameIndex index = _Instance.CacheService.GetIndex(STR_TypeNameIndex) as TypeNameIndex;
			return new ImportNamespaceState() {
				TypeNameIndex = index != null ? index.IndexByName : null
			};
		}
	}
}
