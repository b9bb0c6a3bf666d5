/*
 * Builds and keeps a per-project index of the files and folders in the loaded Visual Studio
 * solution for quick file navigation. A background task, started on the first request, walks each
 * processable project's IVsHierarchy recursively. It fills a dictionary keyed by project name, and
 * each inner dictionary maps paths case-insensitively to location infos. Project item events and
 * most workspace changes cancel the running build and clear one project's entry or the whole
 * cache, so the next build indexes them again. Code that reads or writes the cache locks the cache
 * object, while the builder task and its cancellation source are guarded by locking the instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeRush.Foundation.Navigation.QuickFileNav;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio.Utils;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using WorkspaceChangeEventArgs = Microsoft.CodeAnalysis.WorkspaceChangeEventArgs;
using WorkspaceChangeKind = Microsoft.CodeAnalysis.WorkspaceChangeKind;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeAnalysis.Workspaces;

namespace DevExpress.CodeRush.VisualStudio.QuickFileNav
{
    /// <summary>
    /// Event subscriptions exist only between Start and Stop; without Start the cache is still
    /// built on request but is never invalidated by project or workspace changes.
    /// </summary>
    [Export(typeof(IStartable))]
    [Export(typeof(IVSProjectItemsInformationProvider))]
    public class VSProjectItemsInformationProvider : IVSProjectItemsInformationProvider, IStartable
    {
        [Import]
        public IServiceProviderFactory ServiceProviderFactory { get; set; }

        [Import]
        public IVSEvents VSEvents { get; set; }

        [Import]
        public IWorkspaceServices WorkspaceServices { get; set; }

        /// <summary>
        /// The outer key is the project name read from the hierarchy root's Name property; inner
        /// dictionaries, created in GetProjectCache, compare keys ignoring case, so two paths
        /// differing only in case share one entry. Access is guarded by lock(cache).
        /// </summary>
        readonly Dictionary<string, Dictionary<string, FileNavigationLocationInfo>> cache = new Dictionary<string, Dictionary<string, FileNavigationLocationInfo>>();
        /// <summary>
        /// builder and builderTokenSource are set and reset under lock(this); a null builder means
        /// the next GetCacheBuilder call starts a new build.
        /// </summary>
        protected Task builder;
        protected CancellationTokenSource builderTokenSource;

        /// <summary>
        /// Turns a boxed hierarchy property into an item id by casting the integral types listed;
        /// for example an Int32 of -1 becomes 4294967295 under an unchecked cast. Null or any other
        /// type yields VSITEMID_NIL, which ends the child walk.
        /// </summary>
        private static uint GetItemId(object value)
        {
            if (value == null)
                return VSConstants.VSITEMID_NIL;
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Int32: return (uint)(int)value;
                case TypeCode.UInt32: return (uint)value;
                case TypeCode.Int16: return (uint)(short)value;
                case TypeCode.UInt16: return (ushort)value;
                case TypeCode.Int64: return (uint)(long)value;
            }
            return VSConstants.VSITEMID_NIL;
        }

        /// <summary>
        /// Returns the root node's Name property, the same string used as the key into cache; null
        /// when the hierarchy is null or the call fails, and the cast throws if the property is not
        /// a string.
        /// </summary>
        private string GetVSHierarchyName(IVsHierarchy hierarchy)
        {
            if (hierarchy == null)
                return null;
            if (HResult.Failed(hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_Name, out object value)))
                return null;
            return (string)value;
        }
        /// <summary>
        /// A project counts as processable only when its root reports a non-empty TypeName;
        /// BuildCache skips all others.
        /// </summary>
        public static bool CanProcessProject(IVsHierarchy hierarchy)
        {
            if (hierarchy == null)
                return false;
            if (HResult.Failed(hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_TypeName, out object value)))
                return false;
            return value != null && !string.IsNullOrEmpty(value.ToString());
        }
        /// <summary>
        /// Indexes one project into its cache entry, then adds an entry for the project itself
        /// built from its name and full name. Nothing happens when the name is empty or the entry
        /// already holds items, so a built project is not walked twice; emptying an entry is what
        /// makes it get indexed again.
        /// </summary>
        internal void ProcessVsProject(IVsProject project, string projectFullName)
        {
            if (project == null)
                return;
            IVsHierarchy hierarchy = project as IVsHierarchy;
            string projectName = GetVSHierarchyName(hierarchy);
            // Holds the names of enclosing folders during the walk; it starts empty at the project
            // root.
            List<string> folders = new List<string>();
            var projectCache = GetProjectCache(projectName);
            if (projectCache == null || projectCache.Any())
                return;
            if (string.IsNullOrEmpty(projectFullName))
                projectFullName = projectName;
            // Passing a null cache makes ProcessHierarchy look up and empty the entry itself
            // before walking.
            ProcessHierarchy(project as IVsHierarchy, projectName, projectFullName, null, folders);
            // After cancellation the partly filled cache is cleared, so a later build indexes the
            // project again.
            if (builderTokenSource != null && builderTokenSource.IsCancellationRequested)
            {
                projectCache.Clear();
                return;
            }
            AddNewProjectFileLocation(projectCache, projectName, projectFullName, projectName, projectFullName);
        }

        /// <summary>
        /// Entry point for both a project and any nested hierarchy met during the walk. A null
        /// projectCache marks a top-level call, which fetches and empties the entry first; nested
        /// calls pass the current entry and folders, so their items are stored under the outer
        /// project's name.
        /// </summary>
        void ProcessHierarchy(IVsHierarchy hierarchy, string projectName, string projectFullName, Dictionary<string, FileNavigationLocationInfo> projectCache, List<string> folders)
        {
            if (builderTokenSource != null && builderTokenSource.IsCancellationRequested)
                return;
            if(projectCache == null)
            {
                projectCache = GetProjectCache(projectName);
                if (projectCache == null) return;
                projectCache.Clear();
            }
            ProcessHierarchyNodeRecursively(hierarchy, VSConstants.VSITEMID_ROOT, projectName, projectFullName, projectCache, folders);
        }

        /// <summary>
        /// Any enclosing folder whose name starts with '&lt;' keeps its files out of the index;
        /// folder entries beneath it are still added by AddFileInfo.
        /// </summary>
        bool ParentFoldersContainsSharedProjectSymbols(List<string> parentFolders)
        {
            if (parentFolders == null)
                return false;
            foreach (string folder in parentFolders)
            {
                if (folder.StartsWith("<"))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Records a node that has no first child. The canonical name must be non-empty and exist
        /// on disk: an existing file becomes a file location, an existing directory a folder
        /// location, and anything else is skipped. A failed Name lookup leaves the display name
        /// empty rather than skipping the item.
        /// </summary>
        void AddFileInfo(IVsHierarchy hierarchy, uint itemId, Dictionary<string, FileNavigationLocationInfo> projectCache, string projectName, string projectFilePath, List<string> parentFolders)
        {
            object value = null;
            string name = string.Empty;
            string canonicalName = string.Empty;
            if (hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Name, out value) == VSConstants.S_OK && value != null)
            {
                name = value.ToString();
            }
            if (hierarchy.GetCanonicalName(itemId, out canonicalName) != VSConstants.S_OK || string.IsNullOrEmpty(canonicalName))
                return;
            if (FileSystem.FileExists(canonicalName))
            {
                if (!ParentFoldersContainsSharedProjectSymbols(parentFolders))
                    AddNewLocation(projectCache, projectName, projectFilePath, parentFolders, name, canonicalName);
            }
            else if (FileSystem.DirectoryExists(canonicalName))
            {
                AddNewFolderLocation(projectCache, projectName, projectFilePath, parentFolders, name, canonicalName);
            }
        }

        /// <summary>
        /// An entry with the same FilePath replaces the earlier one, so an item reached twice in
        /// the hierarchy is stored once.
        /// </summary>
        static void AddNewLocation(Dictionary<string, FileNavigationLocationInfo> projectCache, string projectName, string projectFilePath, List<string> parentFolders, string name, string canonicalName)
        {
            FileNavigationLocationInfo info = new FileNavigationLocationInfo(name, canonicalName, projectName, projectFilePath);
            if (parentFolders != null && parentFolders.Count > 0)
                info.SetFolders(parentFolders);
            projectCache[info.FilePath] = info;
        }

        static void AddNewFolderLocation(Dictionary<string, FileNavigationLocationInfo> projectCache, string projectName, string projectFilePath, List<string> parentFolders, string name, string canonicalName)
        {
            FileNavigationFolderLocationInfo folderInfo = new FileNavigationFolderLocationInfo(name, canonicalName, projectName, projectFilePath);
            if (parentFolders != null && parentFolders.Count > 0)
                folderInfo.SetFolders(parentFolders);
            projectCache[folderInfo.FilePath] = folderInfo;
        }

        static void AddNewProjectFileLocation(Dictionary<string, FileNavigationLocationInfo> projectCache, string projectName, string projectFilePath, string name, string canonicalName)
        {
            FileNavigationProjectLocationInfo info = new FileNavigationProjectLocationInfo(name, canonicalName, projectName, projectFilePath);
            projectCache[info.FilePath] = info;
        }

        /// <summary>
        /// Unlike AddFileInfo, the GetCanonicalName result is ignored here, so canonicalName may
        /// come back null or empty and callers must check it.
        /// </summary>
        Tuple<string, string> GetItemNameProperties(IVsHierarchy hierarchy, uint itemId)
        {
            string name = string.Empty;
            string canonicalName = string.Empty;
            object value = null;
            if (hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Name, out value) == VSConstants.S_OK && value != null)
                name = value.ToString();
            hierarchy.GetCanonicalName(itemId, out canonicalName);
            return Tuple.Create(name, canonicalName);
        }

        /// <summary>
        /// Walks one node depth-first. A node hosting a nested hierarchy at its root id is handed
        /// to ProcessHierarchy with the same cache and folders and not examined further. Otherwise
        /// ProcessFirstChild decides whether the node is a leaf entry and which folder list its
        /// children get, and then each child is visited in sibling order. Cancellation is checked
        /// on entry to each node, so a cancelled build stops early.
        /// </summary>
        void ProcessHierarchyNodeRecursively(IVsHierarchy hierarchy, uint itemId, string projectName, string projectFilePath, Dictionary<string, FileNavigationLocationInfo> projectCache, List<string> folders)
        {
            if (builderTokenSource != null && builderTokenSource.IsCancellationRequested)
                return;
            IntPtr pHier;
            uint itemIdNested;
            Guid guid = typeof(IVsHierarchy).GUID;
            int hr = hierarchy.GetNestedHierarchy(itemId, ref guid, out pHier, out itemIdNested);
            if (hr == VSConstants.S_OK && pHier != IntPtr.Zero && itemIdNested == VSConstants.VSITEMID_ROOT)
            {
                // The pointer from GetNestedHierarchy carries a reference; it is released once the
                // runtime wrapper exists, since the wrapper holds its own reference to the object.
                IVsHierarchy nestedHierarchy = System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(pHier) as IVsHierarchy;
                System.Runtime.InteropServices.Marshal.Release(pHier);
                if (nestedHierarchy != null)
                    ProcessHierarchy(nestedHierarchy, projectName, projectFilePath, projectCache, folders);
                return;
            }
            object value;
            hr = hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_FirstChild, out value);
            if (hr != VSConstants.S_OK || value == null)
                return;
            uint childItemId = GetItemId(value);
            var childFolders = ProcessFirstChild(hierarchy, itemId, projectName, projectFilePath, projectCache, folders, childItemId);
            // The loop ends on a failed NextSibling lookup, a null value or a NIL id; all siblings
            // share the same childFolders list.
            while (hr == VSConstants.S_OK && value != null)
            {
                // An OverflowException during a sibling step stops the walk of this node's
                // children without failing the whole build.
                try
                {
                    if (childItemId == VSConstants.VSITEMID_NIL)
                        break;
                    ProcessHierarchyNodeRecursively(hierarchy, childItemId, projectName, projectFilePath, projectCache, childFolders);
                    value = null;
                    hr = hierarchy.GetProperty(childItemId, (int)__VSHPROPID.VSHPROPID_NextSibling, out value);
                    childItemId = GetItemId(value);
                }
                catch (OverflowException)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Decides how a node is recorded and returns the folder list for its children. With no
        /// first child the node goes to AddFileInfo. The root adds nothing and passes folders on.
        /// Any other node whose canonical name is an existing file is added as a file, and its
        /// children get a copy of the current folders. Otherwise a named node is added as a folder
        /// if its directory exists, and its name is appended to the copy, so children of folder B
        /// inside folder A get the list A, B.
        /// </summary>
        private List<string> ProcessFirstChild(IVsHierarchy hierarchy, uint itemId, string projectName, string projectFilePath, Dictionary<string, FileNavigationLocationInfo> projectCache, List<string> folders, uint childItemId)
        {
            if (childItemId == VSConstants.VSITEMID_NIL)
            {
                AddFileInfo(hierarchy, itemId, projectCache, projectName, projectFilePath, folders);
                return folders;
            }

            if (itemId != VSConstants.VSITEMID_ROOT)
            {
                var itemNameProperties = GetItemNameProperties(hierarchy, itemId);
                var name = itemNameProperties.Item1;
                var canonicalName = itemNameProperties.Item2;
                // Copying keeps a folder's name out of its siblings' lists; the parent's list is
                // never modified.
                var childFolders = new List<string>(folders);
                if (!string.IsNullOrEmpty(canonicalName) && FileSystem.FileExists(canonicalName))
                {
                    AddNewLocation(projectCache, projectName, projectFilePath, folders, name, canonicalName);
                    return childFolders;
                }
                if (!string.IsNullOrEmpty(name))
                {
                    if (FileSystem.DirectoryExists(canonicalName))
                        AddNewFolderLocation(projectCache, projectName, projectFilePath, folders, name, canonicalName);
                    childFolders.Add(name);
                }
                return childFolders;
            }
            return folders;
        }

        /// <summary>
        /// Runs on the builder task. Projects are gathered outside the lock and then indexed inside
        /// lock(cache), so readers block until the pass finishes rather than seeing it half done. A
        /// missing provider, solution or project list leaves the cache unchanged.
        /// </summary>
        void BuildCache()
        {
            IServiceProvider provider = ServiceProviderFactory.GetGlobalServiceProvider();
            if (provider == null)
                return;
            IVsSolution solution = VsUtils.GetActiveVsSolution(provider);
            if (solution == null)
                return;
            IEnumerable<IVsHierarchy> hierarchies = VsUtils.GetProjectsInSolution(solution, __VSENUMPROJFLAGS.EPF_LOADEDINSOLUTION | __VSENUMPROJFLAGS.EPF_ALLPROJECTS);
            if (hierarchies == null)
                return;

            Dictionary<IVsProject, string> projectNames = new Dictionary<IVsProject, string>(); 
            foreach (IVsHierarchy hierarchy in hierarchies)
            {
                IVsProject project = hierarchy as IVsProject;
                if (project == null || !CanProcessProject(project as IVsHierarchy))
                    continue;
                string projectFullName = VsUtils.GetProjectFullName(project);
                projectNames[project] = projectFullName;
            }
            lock (cache)
            {
                // After cancellation the remaining projects still pass through ProcessVsProject,
                // but each returns at once, so the loop ends quickly and releases the lock.
                foreach (var item in projectNames)
                {
                    ProcessVsProject(item.Key, item.Value);
                }
            }
        }
        /// <summary>
        /// Flattens every project entry into one new list; callers hold lock(cache). Cancellation
        /// is checked after each project, so a cancelled call can return a partial list.
        /// </summary>
        IEnumerable<FileNavigationLocationInfo> GetFileInfosFromCache(CancellationToken cancellationToken)
        {
            List<FileNavigationLocationInfo> files = new List<FileNavigationLocationInfo>();
            foreach (var project in cache.Values)
            {
                files.AddRange(project.Values);
                if (cancellationToken.IsCancellationRequested)
                    break;
            }
            return files;
        }
        /// <summary>
        /// Returns a project's entry, creating and storing an empty case-insensitive one when none
        /// exists, so a lookup also adds a key; null only for an empty name. Every caller holds
        /// lock(cache).
        /// </summary>
        Dictionary<string, FileNavigationLocationInfo> GetProjectCache(string projectName)
        {
            if (string.IsNullOrEmpty(projectName))
                return null;
            if (cache.TryGetValue(projectName, out Dictionary<string, FileNavigationLocationInfo> projectCache) && projectCache != null)
                return projectCache;
            projectCache = new Dictionary<string, FileNavigationLocationInfo>(StringComparer.OrdinalIgnoreCase);
            cache[projectName] = projectCache;
            return projectCache;
        }
        void ClearCache()
        {
            lock (cache)
            {
                cache.Clear();
            }
        }
        bool CacheIsEmpty { get { return cache == null || cache.Count == 0; } }

        /// <summary>
        /// Empties but keeps one project's entry, so ProcessVsProject walks it again on the next
        /// build. Projects whose Kind equals this GUID are ignored here and in GetVsProject.
        /// </summary>
        void ClearProjectCache(Project dteProject)
        {
            if (dteProject.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
                return;
            string projectName = GetProjectName(dteProject);
            var projectCache = GetProjectCache(projectName);
            if (projectCache != null)
                projectCache.Clear();
        }
        private string GetProjectName(Project dteProject)
        {
            IVsProject project = GetVsProject(dteProject);
            return GetVSHierarchyName(project as IVsHierarchy);
        }
        /// <summary>
        /// Finds the IVsProject for a DTE project by its file path in the active solution; null for
        /// null input, the excluded Kind, or a missing provider or solution.
        /// </summary>
        private IVsProject GetVsProject(Project dteProject)
        {
            if (dteProject == null)
                return null;
            if (dteProject.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
                return null;
            IServiceProvider provider = ServiceProviderFactory.GetGlobalServiceProvider();
            if (provider == null)
                return null;
            IVsSolution solution = VsUtils.GetActiveVsSolution(provider);
            if (solution == null)
                return null;
            return VsUtils.GetVsProjectByFilePath(solution, dteProject.FileName);
        }

        /// <summary>
        /// Renames, like additions, clear the containing project's whole entry instead of editing
        /// it, and the next build indexes it again.
        /// </summary>
        void VsEvents_ProjectItemRenamed(object sender, ProjectItemRenamedEventArgs e)
        {
            ClearProjectCache(e);
        }

        /// <summary>
        /// Removal edits the entry in place: each path in FileNames, indexed from 1 to FileCount,
        /// is removed. An empty or missing entry is left alone, and any exception is logged.
        /// </summary>
        void VsEvents_ProjectItemRemoved(object sender, ProjectItemEventArgs e)
        {
            try
            {
                string projectName = GetProjectName(e.ProjectItem?.ContainingProject);
                if (string.IsNullOrEmpty(projectName))
                    return;
                // Cancelling first lets a running build reach its cancellation checks and leave
                // lock(cache), which the block below then takes.
                StopCacheBuilder();
                lock (cache)
                {
                    var projectCache = GetProjectCache(projectName);
                    if(projectCache == null || projectCache.Count == 0) 
                        return;
                    var projectItem = e.ProjectItem;
                    short count = projectItem.FileCount;
                    for (short index = 1; index <= count; index++)
                    {
                        string itemPath = projectItem.FileNames[index];
                        projectCache.Remove(itemPath);
                    }
                }
            }
            catch(Exception ex)
            {
                Log.SendException(ex);
            }
        }

        void VsEvents_ProjectItemAdded(object sender, ProjectItemEventArgs e)
        {
            ClearProjectCache(e);
        }

        /// <summary>
        /// Shared by the added and renamed handlers; a project item without a containing project is
        /// ignored, and exceptions are logged and swallowed.
        /// </summary>
        void ClearProjectCache(ProjectItemEventArgs e)
        {
            try
            {
                Project project = e?.ProjectItem?.ContainingProject;
                if (project == null)
                    return;
                StopCacheBuilder();
                lock (cache)
                {
                     ClearProjectCache(project);
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Document-level changes leave the cache as it is; any other kind cancels the build and
        /// drops the whole cache, so every project is indexed again on the next build.
        /// </summary>
        void WorkspaceServices_WorkspaceChanged(object sender, WorkspaceChangeEventArgs e)
        {
            try
            {
                switch (e.Kind)
                {
                    case WorkspaceChangeKind.DocumentAdded:
                    case WorkspaceChangeKind.DocumentRemoved:
                    case WorkspaceChangeKind.DocumentReloaded:
                    case WorkspaceChangeKind.DocumentChanged:
                    case WorkspaceChangeKind.AdditionalDocumentAdded:
                    case WorkspaceChangeKind.AdditionalDocumentRemoved:
                    case WorkspaceChangeKind.AdditionalDocumentReloaded:
                    case WorkspaceChangeKind.AdditionalDocumentChanged:
                        return;
                }
                StopCacheBuilder();
                ClearCache();
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Only subscribes to events; nothing is indexed until a file request arrives.
        /// </summary>
        public void Start()
        {
            VSEvents.ProjectItemAdded += VsEvents_ProjectItemAdded;
            VSEvents.ProjectItemRemoved += VsEvents_ProjectItemRemoved;
            VSEvents.ProjectItemRenamed += VsEvents_ProjectItemRenamed;
            WorkspaceServices.WorkspaceChanged += WorkspaceServices_WorkspaceChanged;
        }

        /// <summary>
        /// Cancels any build and empties the cache before unsubscribing, so a later Start begins
        /// with no index.
        /// </summary>
        public void Stop()
        {
            StopCacheBuilder();
            ClearCache();
            VSEvents.ProjectItemAdded -= VsEvents_ProjectItemAdded;
            VSEvents.ProjectItemRemoved -= VsEvents_ProjectItemRemoved;
            VSEvents.ProjectItemRenamed -= VsEvents_ProjectItemRenamed;
            WorkspaceServices.WorkspaceChanged -= WorkspaceServices_WorkspaceChanged;
        }

        /// <summary>
        /// Cancels the current build and forgets its task, so the next GetCacheBuilder starts a new
        /// one. The cancelled source stays in the field, which IsCacheBuilderActive reads as
        /// inactive, and the old task may keep running until it reaches a check.
        /// </summary>
        internal void StopCacheBuilder()
        {
            lock (this)
            {
                if (builderTokenSource == null)
                    return;
                builderTokenSource.Cancel();
                builder = null;
            }
        }

        /// <summary>
        /// Returns the current build or starts one under lock(this), so concurrent callers share
        /// one task. A finished build stays in builder, so later calls get the completed task and
        /// reuse the cache until StopCacheBuilder runs.
        /// </summary>
        internal virtual Task GetCacheBuilder()
        {
            lock (this)
            {
                CreateCacheBuilder();
                return builder;
            }
        }
        /// <summary>
        /// Called under lock(this). The token source is replaced before Task.Run, because
        /// BuildCache reads builderTokenSource through the field rather than a captured token.
        /// </summary>
        internal virtual void CreateCacheBuilder()
        {
            if (builder == null)
            {
                builderTokenSource = new CancellationTokenSource();
                builder = Task.Run(() => BuildCache());
            }
        }
        /// <summary>
        /// True from the start of a build until it is cancelled; a finished but uncancelled build
        /// still counts as active.
        /// </summary>
        internal bool IsCacheBuilderActive
        {
            get { return builder != null && builderTokenSource != null && !builderTokenSource.IsCancellationRequested; }
        }

        /// <summary>
        /// Waits for the build and then returns a snapshot of all indexed items. Cancellation
        /// during the wait, a cancelled token afterwards, or any exception yields an empty array
        /// rather than a faulted task; without the imported factory the empty array is returned at
        /// once.
        /// </summary>
        public Task<IEnumerable<FileNavigationLocationInfo>> GetFilesInActiveSolution(CancellationToken cancellationToken)
        {
            if (ServiceProviderFactory == null)
                return Task.FromResult<IEnumerable<FileNavigationLocationInfo>>(new FileNavigationLocationInfo[0]);

            return Task.Run(() =>
                {
                    try
                    {
                        var cacheTask = GetCacheBuilder();
                        try
                        {
                            // Wait with a token throws OperationCanceledException when the token
                            // fires first; the build itself keeps running.
                            cacheTask?.Wait(cancellationToken);
                        }
                        catch (OperationCanceledException)
                        {
                            return new FileNavigationLocationInfo[0];
                        }

                        if (cancellationToken.IsCancellationRequested)
                            return new FileNavigationLocationInfo[0];
                        lock (cache)
                        {
                            return GetFileInfosFromCache(cancellationToken);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.SendException(ex);
                        return new FileNavigationLocationInfo[0];
                    }
                });
        }

        /// <summary>
        /// Returns what is indexed now without waiting for a build: the build is started on a
        /// separate task, and the read may run before, during or after it. A read that arrives
        /// while the build holds lock(cache) blocks until that pass ends.
        /// </summary>
        public Task<IEnumerable<FileNavigationLocationInfo>> GetCachedFilesInActiveSolution(CancellationToken cancellationToken)
        {
            if (ServiceProviderFactory == null)
                return Task.FromResult<IEnumerable<FileNavigationLocationInfo>>(new FileNavigationLocationInfo[0]);

            Task.Run(() => GetCacheBuilder());
            return Task.Run(() =>
            {
                try
                {
                    if (cancellationToken.IsCancellationRequested)
                        return new FileNavigationLocationInfo[0];
                    lock (cache)
                    {
                        return GetFileInfosFromCache(cancellationToken);
                    }
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                    return new FileNavigationLocationInfo[0];
                }
            });
        }

        /// <summary>
        /// Lists open documents straight from DTE without the cache. Paths are deduplicated
        /// ignoring case by lowercasing, documents with no path or file name are skipped, and
        /// project name and file stay null when a document has no containing project.
        /// </summary>
        public IEnumerable<FileNavigationLocationInfo> GetOpenFiles()
        {
            IEnumerable<Document> documents = EnvDTEUtils.GetOpenedDocuments();
            if (documents == null || !documents.Any())
                return new FileNavigationLocationInfo[0];
            HashSet<string> uniqueNames = new HashSet<string>();
            List<FileNavigationLocationInfo> fileInfos = new List<FileNavigationLocationInfo>();
            foreach (var document in documents)
            {
                string filePath = document?.FullName;
                if (string.IsNullOrEmpty(filePath))
                    continue;
                string lower = filePath.ToLowerInvariant();
                if (uniqueNames.Contains(lower))
                    continue;
                uniqueNames.Add(lower);
                string fileName = System.IO.Path.GetFileName(filePath);
                if (string.IsNullOrEmpty(fileName))
                    continue;
                Project containingProject = document.ProjectItem?.ContainingProject;
                string projectFileName = containingProject?.FullName;
                string projectName = containingProject?.Name;

                FileNavigationLocationInfo info = new FileNavigationLocationInfo(fileName, filePath, projectName, projectFileName);
                fileInfos.Add(info);
            }
            return fileInfos;
        }

        /// <summary>
        /// Constant 900; how it is used is decided by the code that reads Order.
        /// </summary>
        public int Order { get { return 900; } }
    }
}
