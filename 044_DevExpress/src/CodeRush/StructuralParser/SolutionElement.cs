/*
 * Keeps the parser's model of an open solution: one node holding a ProjectElement per loaded
 * project, plus two case-insensitive lookup tables by short name and by full name. LoadSolution
 * starts the background parse thread and adds each project from the host solution. CloseSolution
 * undoes this: it stops the thread, saves the parsed-files cache, clears the shared managers and
 * removes every project. Adding, removing or renaming a project always drops the lazily built
 * resolving cache. Other methods pass symbol-sync and element-completion calls on to the projects,
 * and a marker file in the solution directory can turn all handling off.
 */
using EnvDTE;

using System;
using System.Collections;
using System.ComponentModel;
using System.IO;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Parser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Collections;

namespace DevExpress.CodeRush.StructuralParser {
	public class SolutionElement : PathElement, ISolutionElement, IElement {
		private FilesCacheBase _FilesCache;
		private ResolvingCache _ResolvingCache;
		/// <summary>
		/// Keyed by ProjectElement.Name; only the first project to claim a name owns the entry, so
		/// a second project with the same short name can be found by full name but not here.
		/// </summary>
		private Hashtable _ProjectsHashByName = DictionaryFactory.CreateAdaptiveHash(StringComparer.CurrentCultureIgnoreCase);
		/// <summary>
		/// Keyed by ProjectElement.FullName; every added project has exactly one entry, and
		/// Hashtable.Add throws if a full name is added twice.
		/// </summary>
		private Hashtable _ProjectsHashByFullName = DictionaryFactory.CreateAdaptiveHash(StringComparer.CurrentCultureIgnoreCase);

		private bool _IsParsed;
		private bool _SkipCodeRushHandling;

		public SolutionElement() : this(string.Empty)
		{
		}

		public SolutionElement(string name)
		{
			// A null name is stored as an empty string, so FilePath and Name are never null after
			// construction.
			InternalName = name;
			if (InternalName == null)
				InternalName = string.Empty;
			SetFilePath(InternalName);

			// Every new SolutionElement, including the one Clone builds, clears the shared
			// GlobalStringStorage.
			GlobalStringStorage.Clear();
		}

		private void InvalidateAssemblyMetaData()
		{
			AssemblyReferenceManager.Instance.Rebuild();
		}

		private void InvalidateProjectCaches()
		{
			NodeList projects = ProjectElements;
			if (projects == null)
				return;

			// The count is read once, so the loop assumes the node list does not change while
			// project caches are rebuilt.
			for (int i = 0, count = projects.Count; i < count; i++)
			{
				ProjectElement project = projects[i] as ProjectElement;
				if (project == null)
					continue;
				project.RebuildSourceModelCache();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SyncProjectSymbols()
		{
			// The loop runs over the array from ToArray rather than the live node list; projects
			// whose SourceModel is null are skipped.
			object[] projects = ProjectElements.ToArray();
			for (int projectIndex = 0, count = projects.Length; projectIndex < count; projectIndex++)
			{
				ProjectElement project = projects[projectIndex] as ProjectElement;
				if (project == null)
					continue;
				ProjectSourceModelCache cache = project.SourceModel;
				if (cache == null)
					continue;
				cache.SyncProjectSymbols();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DisableProjectSymbolsSync()
		{
			object[] projects = ProjectElements.ToArray();
			for (int projectIndex = 0, count = projects.Length; projectIndex < count; projectIndex++)
			{
				ProjectElement project = projects[projectIndex] as ProjectElement;
				if (project == null)
					continue;
				// Like SyncProjectSymbols, projects without a source model are skipped.
				if (project.SourceModel != null)
					project.SourceModel.DisableSymbolsSync();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void EnableProjectSymbolsSync()
		{
			object[] projects = ProjectElements.ToArray();
			for (int projectIndex = 0, count = projects.Length; projectIndex < count; projectIndex++)
			{
				ProjectElement project = projects[projectIndex] as ProjectElement;
				if (project == null)
					continue;
				if (project.SourceModel != null)
					project.SourceModel.EnableSymbolsSync();
			}
		}
		/// <summary>
		/// Does nothing until the first project has created the files cache; any exception from
		/// deserializing is logged and swallowed, so a damaged cache never stops a project from
		/// loading.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadParsedFilesCache() {
			if (_FilesCache == null)
				return;
			try {
				_FilesCache.DeserializeCache();
			} catch (Exception ex) {
				Log.SendException("Exception during cache loading ", ex);
			}
		}
		/// <summary>
		/// Like loading, a failure while serializing is only logged; CloseSolution calls this
		/// before projects are removed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SaveParsedFilesCache() {
			if (_FilesCache == null)
				return;
			try {
				_FilesCache.SerializeCache();
			} catch (Exception ex) {
				Log.SendException("Exception during cache saving ", ex);
			}
		}

		/// <summary>
		/// Returns an empty string when the solution is null, has no full name, or its directory
		/// does not exist; the three callers below treat an empty result as "no marker possible".
		/// </summary>
		private static string GetSkipSolutionLoadingFileName(Solution solution)
		{
			if ((solution == null) || String.IsNullOrEmpty(solution.FullName))
				return String.Empty;
			string root = Path.GetDirectoryName(solution.FullName);
			if (String.IsNullOrEmpty(root) || !Directory.Exists(root))
				return String.Empty;
			return Path.Combine(root, "__SkipCodeRush");
		}

		public static bool LoadSkipCodeRushHandlingFlag(Solution solution)
		{
			string skipFileName = GetSkipSolutionLoadingFileName(solution);
			if (String.IsNullOrEmpty(skipFileName))
				return false;
			// Only the marker's existence counts; its contents are never read.
			return File.Exists(skipFileName);
		}

		public static void EnableCodeRushForSolution(Solution solution)
		{
			string skipFileName = GetSkipSolutionLoadingFileName(solution);
			if (String.IsNullOrEmpty(skipFileName))
				return;
			if (!File.Exists(skipFileName))
				return;
			File.Delete(skipFileName);
		}
		public static void DisableCodeRushForSolution(Solution solution)
		{
			string skipFileName = GetSkipSolutionLoadingFileName(solution);
			if (String.IsNullOrEmpty(skipFileName))
				return;
			if (File.Exists(skipFileName))
				return;
			// The stream from File.Create is disposed at once, leaving an empty marker file that
			// LoadSkipCodeRushHandlingFlag will find.
			using (File.Create(skipFileName)) {
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadSolution(Solution solution)
		{
			// A closed or null solution leaves all state untouched, including the skip flag.
			if (solution == null || !solution.IsOpen)
				return;
			_IsParsed = false;

			_SkipCodeRushHandling = LoadSkipCodeRushHandlingFlag(solution);
			// When the marker file exists, the parse thread is not started and no projects are
			// added, so the solution stays empty.
			if (_SkipCodeRushHandling)
				return;
			ParseWorkerThread.Start();
			// The handler added here is removed in CloseSolution; each finished parse run clears
			// all metadata scopes.
			ParseWorkerThread.Instance.Finished += ehParseThreadFinished;

			AssemblyReferenceManager.Instance.SetParentSolution(this);
			ArrayList projects = EnvDTEUtils.GetProjects(solution);
			if (projects == null || projects.Count == 0)
				return;
			// Null entries from GetProjects are skipped, and AddProject returns null for projects
			// it skips or fails to load.
			for (int i = 0, count = projects.Count; i < count; i++) {
				Project project = projects[i] as Project;
				if (project == null)
					continue;
				ProjectElement projectElem = AddProject(project);
			}
		}

		void ehParseThreadFinished(object sender, EventArgs e) {
			DevExpress.ZenmeRix.MetaData.ScopeManager.ClearAll();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ProjectElement AddProject(Project project) {
			if (project == null)
				return null;
			// Projects of this kind are skipped and never get a ProjectElement.
			if (project.Kind == "{67294A52-A4F0-11D2-AA88-00C04F688DDE}") {
				return null;
			}

			// Since we open a new project probably not all libraries are initialized so we reset the cache.
			ClearResolvingCache();

			try {
				// The full name is the key: a project already in the table is returned as is
				// instead of being loaded a second time.
				string projectKey = project.FullName;
				if (projectKey == null)
					return null;
				if (_ProjectsHashByFullName.ContainsKey(projectKey))
					return (ProjectElement)_ProjectsHashByFullName[projectKey];
				ProjectElement projectElem = ProjectElement.LoadProject(project);
				if (projectElem != null)
					AddProject(projectElem);
				return projectElem;
			} catch (System.Exception e) {
				Log.SendException("Couldn't load project due to exception.", e);
			}
			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddProject(ProjectElement project) {
			if (project == null)
				return;

			ClearResolvingCache();

			if (!_ProjectsHashByName.ContainsKey(project.Name))
				_ProjectsHashByName.Add(project.Name, project);
			_ProjectsHashByFullName.Add(project.FullName, project);

			AddNode(project);
			// The first project added creates the files cache and loads it from disk; each later
			// project is handed the same instance, so the cache is shared across the solution.
			if (_FilesCache == null) {
				_FilesCache = project.CreateFilesCache(this);
				LoadParsedFilesCache();
			}
			project.SetFilesCache(_FilesCache);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveProject(string projectName) {
			ProjectElement project = GetProject(projectName);
			RemoveProject(project);
		}

		/// <summary>
		/// Tells each assembly reference of prj to forget sourcePrj, so no reference keeps pointing
		/// at a project that is going away.
		/// </summary>
		private void ClearSourceProjectFromReferences(ProjectElement prj, ProjectElement sourcePrj) {
			if (prj == null || prj.AssemblyReferences == null)
				return;
			for (int i = 0, refCount = prj.AssemblyReferences.Count; i < refCount; i++) {
				AssemblyReference reference = prj.AssemblyReferences[i] as AssemblyReference;
				if (reference == null)
					continue;
				reference.ClearSourceProject(sourcePrj);
			}
		}

		private void ClearSourceProject(ProjectElement project) {
			if (project == null)
				return;
			// Every other project is visited, because any of them may hold a project reference to
			// the one being removed.
			foreach (ProjectElement prj in AllProjects) {
				if (prj == project)
					continue;
				ClearSourceProjectFromReferences(prj, project);
			}
		}

		protected virtual void OnProjectElementRemoved(ProjectElement project) {
			if (ProjectElementRemoved != null)
				ProjectElementRemoved(this, new ProjectElementRemovedEventArgs(project));
		}

		internal string GetAssemblyCachePath(string assemblyPath)
		{
			return AssemblyReferenceManager.Instance.GetAssemblyCachePath(this, assemblyPath);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveProject(ProjectElement project) {
			if (project == null)
				return;
			if (Nodes.Contains(project) == false)
				return;

			ClearResolvingCache();
			// References are cleared before Close and RemoveNode so the other projects drop their
			// links while the project is still whole.
			ClearSourceProject(project);

			project.Close();

			RemoveNode(project);

			// The short-name entry is removed only when it belongs to this project, so a different
			// project sharing the name keeps its entry.
			if (_ProjectsHashByName[project.Name] == project)
				_ProjectsHashByName.Remove(project.Name);
			// ProjectElementRemoved is raised last, after the project has left the node list and
			// both tables.
			_ProjectsHashByFullName.Remove(project.FullName);

			OnProjectElementRemoved(project);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameSolution(string newName) {
			InternalName = newName;
			SetFilePath(InternalName);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameSolution(Solution solution) {
			if (solution == null)
				throw new ArgumentNullException("solution");

			RenameSolution(solution.FullName);
		}

		/// <summary>
		/// Only project references whose SourceProjectFullName equals oldFullName exactly are
		/// rewritten, taking the new project's name and full name.
		/// </summary>
		private void UpdateProjectAssemblyReferences(ProjectElement project, string oldFullName, ProjectElement newProject) {
			if ((project == null) || (project.AssemblyReferences == null) || (newProject == null)) {
				return;
			}

			for (int i = 0; i < project.AssemblyReferences.Count; i++) {
				AssemblyReference reference = project.AssemblyReferences[i] as AssemblyReference;
				if ((reference != null) && (reference.IsProjectReference) && (reference.SourceProjectFullName == oldFullName)) {
					reference.Name = newProject.Name;
					reference.SetSourceProjectFullName(newProject.FullName);
				}
			}
		}

		private void UpdateProjectAssemblyReferences(string oldFullName, ProjectElement newProject) {
			if ((ProjectElements == null) || (ProjectElements.Count == 0)) {
				return;
			}

			for (int i = 0; i < ProjectElements.Count; i++) {
				UpdateProjectAssemblyReferences(ProjectElements[i] as ProjectElement, oldFullName, newProject);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameProject(Project project, string oldName) {
			if (project == null) {
				return;
			}

			// oldName is the project's former full name, since the lookup goes through the
			// full-name table.
			ProjectElement projectElem = GetProjectByFullName(oldName);
			if (projectElem == null) {
				return;
			}

			// Both table entries are removed before RenameProject, because their keys are the old
			// names and could not be found afterwards.
			_ProjectsHashByFullName.Remove(projectElem.FullName);
			if (_ProjectsHashByName[projectElem.Name] == projectElem)
				_ProjectsHashByName.Remove(projectElem.Name);
			string oldFullName = projectElem.FullName;

			projectElem.RenameProject(project.Name, project.FullName);

			// Add throws if another project already owns the new full name; a short name already in
			// use keeps its existing owner.
			_ProjectsHashByFullName.Add(projectElem.FullName, projectElem);
			if (!_ProjectsHashByName.ContainsKey(projectElem.Name))
				_ProjectsHashByName.Add(projectElem.Name, projectElem);

			// Runs after the rename so the references take the new Name and FullName.
			UpdateProjectAssemblyReferences(oldFullName, projectElem);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CloseSolution()
		{
			// The reverse of LoadSolution: unsubscribe and stop the parse thread first, so no
			// parse work runs while caches are saved and shared state is cleared.
			ParseWorkerThread.Instance.Finished -= ehParseThreadFinished;
			ParseWorkerThread.Stop();

			SaveParsedFilesCache();
			ScriptScopeModel.Instance.Clear();
			AssemblyReferenceManager.Instance.SetParentSolution(null);
			AssemblyReferenceManager.Instance.Clear();
			DependencyResolver.ClearCache();
			// Projects are removed last, after the files cache has been saved while they still
			// exist.
			CloseProjects();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void StopFileWatchers() {
			NodeList projectElements = ProjectElements;
			for (int i = 0, count = projectElements.Count; i < count; i++) {
				ProjectElement project = projectElements[i] as ProjectElement;
				if (project == null)
					continue;
				project.StopFileWatcher();
			}
		}

		public ProjectElement GetProject(string projectName) {
			if (projectName == null)
				return null;
			// Case-insensitive, through the short-name table, so it returns the project that first
			// claimed the name.
			return _ProjectsHashByName[projectName] as ProjectElement;
		}

		public ProjectElement GetProjectByFullName(string fullName) {
			if (fullName == null)
				return null;
			return _ProjectsHashByFullName[fullName] as ProjectElement;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private void CloseProjects() {
			// The loop runs backwards because RemoveProject removes the node; a forward index
			// would skip every second project.
			for (int i = NodeCount - 1; i >= 0; i--)
				RemoveProject(this.Nodes[i] as ProjectElement);
		}

		public SourceFile FindSourceFile(string fileName) {
			// Projects are searched in node order and the first match wins, so a file present in
			// two projects is reported for the first one.
			foreach (ProjectElement project in AllProjects) {
				SourceFile sourceFile = project.FindDiskFile(fileName);
				if (sourceFile != null)
					return sourceFile;
			}
			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CompleteElementIfNeeded(LanguageElement element) {
			if (element == null)
				return;
			ProjectElement project = element.Project as ProjectElement;
			if (project == null)
				return;
			project.CompleteElementIfNeeded(element);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CompleteElement(LanguageElement element, bool full) {
			if (element == null)
				return;

			ProjectElement project = element.Project as ProjectElement;
			if (project == null)
				return;
			project.CompleteElement(element, full);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void NotifyOnBuildBegin() {
			// Build notifications bracket a build: parsing is paused when it starts, resumed when
			// it ends, and then assembly metadata is rebuilt.
			ParseWorkerThread.Instance.Suspend();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void NotifyOnBuildDone() {
			ParseWorkerThread.Instance.Resume();
			InvalidateAssemblyMetaData();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void InvalidateResolvingCache() {
			InvalidateAssemblyMetaData();
			ClearResolvingCache();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearResolvingCache() {
			// Dropping the reference is enough; the ResolvingCache property builds a fresh, empty
			// cache on its next read.
			_ResolvingCache = null;
		}
		public override BaseElement Clone(ElementCloneOptions options) {
			// The clone starts from the parameterless constructor, so it has no projects of its
			// own until CloneDataFrom copies them.
			SolutionElement clone = new SolutionElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public string GetStorageBasePath() {
			// Gives an empty string when there is no file path or no cache storage root; otherwise
			// the folder is the storage root joined with a hash of the solution path, so each
			// solution path maps to its own folder.
			if (FilePath == null)
				return String.Empty;
			string storageRoot = Common.ZenmeRixPaths.GetInstance().CacheStorageRoot;
			if (String.IsNullOrEmpty(storageRoot))
				return String.Empty;
			return Path.Combine(storageRoot, CacheUtils.GetHashedFileName(FilePath));
		}
		public string GetSolutionRoot() {
			if (String.IsNullOrEmpty(FilePath))
				return String.Empty;
			return Path.GetDirectoryName(FilePath);
		}

		public IDecoupledStorage GetStorage(string page) {
			// Both overloads return null when no source model service is registered.
			if (!ParserServices.HasSourceModelService)
				return null;

			ISourceModelService sms = ParserServices.SourceModelService;
			return sms.GetStorage(this, page);
		}

		public IDecoupledStorage GetStorage(string category, string page) {
			if (!ParserServices.HasSourceModelService)
				return null;

			ISourceModelService sms = ParserServices.SourceModelService;
			return sms.GetStorage(this, category, page);
		}
		internal ResolvingCache ResolvingCache {
			get {
				// Created on first use after any ClearResolvingCache, so callers always get a
				// cache object, never null.
				if (_ResolvingCache == null)
					_ResolvingCache = new ResolvingCache();
				return _ResolvingCache;
			}
		}

		IResolvingCache ISolutionElement.ResolvingCache {
			get { return ResolvingCache; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsEmpty
		{
			get { return isEmpty; }
			set { isEmpty = value; }
		}
		/// <summary>
		/// Starts true for a new solution.
		/// </summary>
		bool isEmpty = true;
		public ProjectElement FindProjectByName(string projectName) {
			if (String.IsNullOrEmpty(projectName))
				return null;
			foreach (ProjectElement project in AllProjects) {
				// Unlike GetProject, this compares names case-sensitively and walks all projects,
				// so "Lib" and "lib" are different here.
				if (String.Compare(project.Name, projectName, false) == 0)
					return project;
			}
			return null;
		}
		/// <summary>The project of the solution with the file path (ignoring case), or null.</summary>
		public ProjectElement GetProjectElement(string projectPath) {
			if (String.IsNullOrEmpty(projectPath))
				return null;
			foreach (ProjectElement project in AllProjects)
				if (String.Compare(project.FilePath, projectPath, true) == 0)
					return project;
			return null;
		}
		public bool ContainsProject(string projectPath) {
			return GetProjectElement(projectPath) != null;
		}
		/// <summary>The name, or the name with the lowest number from 1 on after it that no project of the solution has.</summary>
		public string GetUniqueProjectName(string projectName) {
			string result = projectName;
			for (int i = 1; FindProjectByName(result) != null; i++)
				result = projectName + i;
			return result;
		}
		public event EventHandler<ProjectElementRemovedEventArgs> ProjectElementRemoved;

		public override string Name
		{
			get { return base.Name; }
			set
			{
				// Setting the name also sets the file path, matching what the constructor and
				// RenameSolution do.
				base.Name = value;
				SetFilePath(value);
			}
		}

		public NodeList ProjectElements
		{
			get { return Nodes; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Solution; }
		}
		/// <summary>
		/// Walks the solution's elements of type ProjectElement each time it is enumerated.
		/// </summary>
		public IEnumerable AllProjects { get { return new ElementEnumerable(this, typeof(ProjectElement)); } }
		[Obsolete("Use AllOpenFiles instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable AllSourceFiles { get { return AllOpenFiles; } }

		/// <summary>
		/// These iterators are lazy: each enumeration walks the projects as they are at that moment
		/// and yields their items in project order.
		/// </summary>
		public IEnumerable AllOpenFiles { get {
			foreach (ProjectElement project in this.AllProjects) {
				foreach (SourceFile file in project.AllOpenFiles)
					yield return file;
			}
		} }
		public IEnumerable AllFiles { get {
			foreach (ProjectElement project in this.AllProjects) {
				foreach (SourceFile file in project.AllFiles)
					yield return file;
			}
		} }
		public IEnumerable AllNamespaces { get {
			foreach (ProjectElement project in this.AllProjects) {
				foreach (Namespace ns in project.AllNamespaces)
					yield return ns;
			}
		} }
		public IEnumerable AllTypes { get {
			foreach (ProjectElement project in this.AllProjects) {
				foreach (TypeDeclaration type in project.AllTypes)
					yield return type;
			}
		} }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public FilesCacheBase FilesCache
		{
			get { return _FilesCache; }
			set { _FilesCache = value; }
		}

		public bool IsParsed
		{
			get { return _IsParsed; }
			set { _IsParsed = value; }
		}

		public bool SkipCodeRushHandling
		{
			// Set only by LoadSolution from the marker file; it stays false until a solution has
			// been loaded.
			get { return _SkipCodeRushHandling; }
		}

		#region ISolutionElement Members

		IProjectElementCollection ISolutionElement.Projects {
			get {
				// Returns the shared empty collection when there are no nodes; otherwise it builds
				// a new LiteProjectElementCollection on every call, so callers get a separate list
				// filled from the current projects.
				if (ProjectElements == null)
					return EmptyLiteElements.EmptyIProjectElementCollection;
				LiteProjectElementCollection result = new LiteProjectElementCollection();
				result.AddRange(ProjectElements);
				return result;
			}
		}		
		#endregion
	}
}
