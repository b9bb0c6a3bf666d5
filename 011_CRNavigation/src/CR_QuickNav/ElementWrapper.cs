/*
 * Builds and keeps a flat list of wrappers around parsed code elements, also grouped by
 * lower-cased file path, for a quick navigation list. LoadAsync loads on a worker thread: it
 * covers the whole active solution plus the locals of the active member, then raises Loaded.
 * Supplement loads synchronously, and only when asked for a wider scope than the one it loaded
 * last. CreateWrapperFromElement walks element trees recursively and decides which nodes get
 * wrappers and which children it descends into, with a separate path for JavaScript class-style
 * assignments. ExcludeFile drops one file's wrappers and queues its path, and the next enumeration
 * reloads the queued files before handing out the list.
 */
using System;
using System.Collections.Generic;


using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.UserControls;

namespace CR_QuickNav
{
    /// <summary>
    /// Enumerating this list first reloads any files queued by ExcludeFile, so starting an
    /// enumeration can add to both collections before the enumerator is returned.
    /// </summary>
    public class ElementWrapperList : IEnumerable<ElementWrapper>, System.Collections.IEnumerable
    {
        #region Public Properties

        /// <summary>
        /// Raised from the worker thread at the end of a background load that completed without
        /// throwing, not on the thread that called LoadAsync.
        /// </summary>
        public event EventHandler Loaded;

        /// <summary>
        /// LoadAsync sets this false when it starts, and it becomes true only after a background
        /// load completes; Supplement and CreateForFiles leave it unchanged.
        /// </summary>
        public bool IsLoaded { get { return _IsLoaded; } }

        #endregion

        #region Private Fields

        /// <summary>
        /// Widest scope that Supplement has loaded so far. It starts as Empty (weight -1), so the
        /// first valid filter always loads, and only Supplement reads or writes it.
        /// </summary>
        LocationFilters _ActiveLocation;
        /// <summary>
        /// Wrappers grouped by lower-cased file path and kept in step with _AllElements by
        /// RegisterWrapper and ExcludeFile; also the lock object for the background load and for
        /// Clear.
        /// </summary>
        Dictionary<string, FileElements> _Elements;
        /// <summary>
        /// The list handed out by enumeration; a partial type spread over several files contributes
        /// one wrapper per file.
        /// </summary>
        List<ElementWrapper> _AllElements;
        /// <summary>
        /// Lower-cased paths removed by ExcludeFile that wait to be reloaded on the next
        /// enumeration; a path already queued is not removed a second time.
        /// </summary>
        HashSet<string> _ExcludedFiles;

        bool _IsLoaded = false;

        System.Threading.Thread _WorkerThread;

        #endregion

        #region Public Constructors

        public ElementWrapperList()
        {
            _ActiveLocation = LocationFilters.Empty;
            _Elements = new Dictionary<string, FileElements>();
            _AllElements = new List<ElementWrapper>();
            _ExcludedFiles = new HashSet<string>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts a new thread on every call and does not stop an earlier one; only Clear aborts
        /// the current worker. The worker holds the lock on _Elements for its whole load.
        /// </summary>
        public void LoadAsync()
        {
            _IsLoaded = false;
            System.Threading.ParameterizedThreadStart threadStart = new System.Threading.ParameterizedThreadStart(LoadElements);
            _WorkerThread = new System.Threading.Thread(threadStart);
            _WorkerThread.Start();
        }

        /// <summary>
        /// Recomputes the five "in active ..." flags of every wrapper against a fresh SourceInfo
        /// without rebuilding the list. The SourceInfo is cleared even if a flag lookup throws.
        /// </summary>
        public void UpdateData()
        {
            if (_AllElements == null)
                return;
            SourceInfo info = SourceInfo.CreateInstance(true);
            try
            {
                foreach (ElementWrapper wrapper in _AllElements)
                    UpdateWrapperData(wrapper, info);
            }
            finally
            {
                info.Clear();
            }
        }

        /// <summary>
        /// The lock keeps the emptying of the three collections from overlapping a background load
        /// that is still inside its locked block. IsLoaded keeps its last value.
        /// </summary>
        public void Clear()
        {
            if ((_WorkerThread != null) && _WorkerThread.IsAlive)
            {
                _WorkerThread.Abort();
            }
            _WorkerThread = null;
            lock (_Elements)
            {
                _Elements.Clear();
                _AllElements.Clear();
                _ExcludedFiles.Clear();
            }
        }

        /// <summary>
        /// Paths are compared lower-cased, so "A.cs" and "a.cs" are one entry. If the file has
        /// wrappers, each one is removed from the flat list by a linear search, and the file's
        /// group is dropped even if a removal throws.
        /// </summary>
        public void ExcludeFile(string filePath)
        {
            if (filePath == null)
                return;
            string lowerFilePath = filePath.ToLower();
            if (_ExcludedFiles.Contains(lowerFilePath))
                return;
            _ExcludedFiles.Add(lowerFilePath);
            FileElements fileElements = null;
            if (!_Elements.TryGetValue(lowerFilePath, out fileElements))
                return;
            try
            {
                foreach (ElementWrapper element in fileElements.Elements)
                    _AllElements.Remove(element);
            }
            finally
            {
                _Elements.Remove(lowerFilePath);
            }
        }

        /// <summary>
        /// Only widens the loaded scope. The filter is first mapped by CorrectFilter and loads only
        /// if its weight exceeds the active one: with CurrentFile loaded (0), CurrentNamespace
        /// becomes CurrentProject (2) and reloads, while CurrentFile again does nothing. The active
        /// member's locals are added before the scope's elements, and the SourceInfo is cleared
        /// only on the path that loads.
        /// </summary>
        public void Supplement(LocationFilters filters, SourceInfo sourceInfo)
        {
            if ((filters == LocationFilters.Invalid) || (filters == LocationFilters.Empty))
                return;
            filters = this.CorrectFilter(filters);
            int filterWeight = this.GetLocationWeight(filters);
            int activeWeight = this.GetLocationWeight(_ActiveLocation);
            if (filterWeight <= activeWeight)
                return;
            _ActiveLocation = filters;
            // Both the per-file map and the flat list are cleared here before the wider scope is
            // loaded.
            _Elements.Clear();
            _AllElements.Clear();
            UpperCaseLettersCache cache = new UpperCaseLettersCache();
            try
            {
                this.FillLocalVariables(sourceInfo, cache);
                this.LoadElements(_ActiveLocation, sourceInfo, cache);
            }
            finally
            {
                sourceInfo.Clear();
            }
        }

        /// <summary>
        /// Returns a list that holds one wrapper per non-generated source file in every project of
        /// the active solution, without their members.
        /// </summary>
        public static ElementWrapperList CreateForFiles(SourceInfo sourceInfo)
        {
            ElementWrapperList result = new ElementWrapperList();
            result.LoadFiles(sourceInfo);
            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// True for a statement or prefix expression that assigns an anonymous method to a member
        /// reached through "this", as in "this.run = function() {...}". Every check must pass, and
        /// any missing part yields false.
        /// </summary>
        private bool IsThisMemberAssignment(IElement element)
        {
            if (element == null)
                return false;
            if ((element.ElementType != LanguageElementType.Statement) && (element.ElementType != LanguageElementType.PrefixExpression))
                return false;
            IElementReferenceExpression assignLeftSide = ElementWrapper.GetAssignmentLeftSide(element) as IElementReferenceExpression;
            if (assignLeftSide == null)
                return false;
            IExpression oc = ((IWithSource)(assignLeftSide)).Source;
            if (oc == null || oc.ElementType != LanguageElementType.This)
                return false;
            IElement assignRightSide = ElementWrapper.GetAssignmentRightSide(element);
            if (assignRightSide == null || assignRightSide.ElementType != LanguageElementType.AnonymousMethodExpression)
                return false;
            return true;
        }

        /// <summary>
        /// Same assignment shape, but only at the root of a JavaScript file as SourceInfo judges
        /// it; such an assignment is treated as a class whose body holds member assignments.
        /// </summary>
        private bool IsJSClassAssignment(SourceInfo info, IElement element)
        {
            return this.IsThisMemberAssignment(element) && info.LocatedInRootOfJavaScript(element);
        }

        /// <summary>
        /// Returns the indexes into element.Files that should each get a wrapper. A source file
        /// always gets [0], and generated files and non-SourceFile entries are skipped. A
        /// non-partial element stops at its first kept file, while a partial type collects all of
        /// them: files 0 (generated), 1 and 2 yield [1, 2].
        /// </summary>
        private List<int> GetValidFilesIndexes(IElement element)
        {
            List<int> result = new List<int>();
            if (element == null || element.Files == null)
                return result;
            if (element is ISourceFile)
            {
                result.Add(0);
                return result;
            }
            int filesCount = element.Files.Count;
            if (filesCount == 0)
                return result;
            bool isPartialType = element is ITypeElement && ((ITypeElement)element).IsPartial;
            for (int i = 0; i < filesCount; i++)
                if (element.Files[i] is SourceFile)
                {
                    SourceFile file = (SourceFile)element.Files[i];
                    if (file.IsGenerated)
                        continue;
                    result.Add(i);
                    if (!isPartialType)
                        return result;
                }
            return result;
        }

        /// <summary>
        /// Only elements in exactly one file count, and that file must be generated or have an
        /// empty name; elements in several files are filtered file by file in GetValidFilesIndexes
        /// instead.
        /// </summary>
        private bool LocatesInGeneratedFile(IElement element)
        {
            if (element == null || element.Files == null || element.Files.Count != 1)
                return false;
            SourceFile file = element.FirstFile as SourceFile;
            return (file != null) && (file.IsGenerated || String.IsNullOrEmpty(file.Name));
        }

        /// <summary>
        /// A wrapper without a path is dropped from both collections alike, and a file's group is
        /// created on first use.
        /// </summary>
        private void RegisterWrapper(ElementWrapper wrapper)
        {
            if (wrapper == null || wrapper.Path == null)
                return;
            string fileName = wrapper.Path.ToLower();
            FileElements fileElements = null;
            if (!_Elements.TryGetValue(fileName, out fileElements))
            {
                fileElements = new FileElements();
                _Elements.Add(fileName, fileElements);
            }
            fileElements.Add(wrapper);
            _AllElements.Add(wrapper);
        }

        /// <summary>
        /// Each flag comes from the given SourceInfo, so it reflects the editor state captured when
        /// that SourceInfo was created.
        /// </summary>
        private void UpdateWrapperData(ElementWrapper wrapper, SourceInfo info)
        {
            wrapper.InActiveFile = info.LocatedInActiveFile(wrapper);
            wrapper.InActiveType = info.LocatedInActiveType(wrapper);
            wrapper.InActiveNamespace = info.LocatedInActiveNamespace(wrapper);
            wrapper.InActiveProject = info.LocatedInActiveProject(wrapper);
            wrapper.InActiveSolution = info.LocatedInActiveSolution(wrapper);
        }

        /// <summary>
        /// Creates one wrapper per valid file index. A wrapper whose construction or flag update
        /// throws is skipped silently, and the remaining indexes are still tried.
        /// </summary>
        private void AddWrapper(SourceInfo info, UpperCaseLettersCache cache, IElement element, bool isLocal, bool isJsClassInitializer, bool isJsMemberInitializer, string activeJsClassName)
        {
            if (element == null)
                return;
            List<int> validFiles = GetValidFilesIndexes(element);
            for (int i = 0; i < validFiles.Count; i++)
                try
                {
                    ElementWrapper wrapper = new ElementWrapper(cache, element, isLocal, validFiles[i], isJsClassInitializer, isJsMemberInitializer, activeJsClassName);
                    this.UpdateWrapperData(wrapper, info);
                    this.RegisterWrapper(wrapper);
                }
                catch
                {
                }
        }

        /// <summary>
        /// Skips elements in a single generated or nameless file, from referenced assemblies, or
        /// with neither a range nor a name range. Otherwise the element is wrapped, and recursion
        /// continues only into source files, namespaces, types, literals and parameters, never
        /// below a local. So a method gets a wrapper but its body is not walked.
        /// </summary>
        private void CreateWrapperFromElement(SourceInfo info, UpperCaseLettersCache cache, IElement element, bool isLocal, bool insideJsClassInitializer, string activeJsClassName)
        {
            if (element == null || LocatesInGeneratedFile(element))
                return;
            if (element.InReferencedAssembly || ((element.Ranges.Count == 0) && (element.NameRanges.Count == 0)))
                return;
            {
                var withBlock = element.FirstFile;
                // Inside a class initializer, only this-member assignments get wrappers, tagged as
                // member initializers with the class name, and all children are walked in the same
                // mode, so deeper nested assignments are found too.
                if (insideJsClassInitializer)
                {
                    if (IsThisMemberAssignment(element))
                        AddWrapper(info, cache, element, isLocal, false, true, activeJsClassName);
                    CreateWrapperFromElements(info, cache, element.Children, true, activeJsClassName);
                }
                else if (IsJSClassAssignment(info, element))
                {
                    AddWrapper(info, cache, element, isLocal, true, false, null);
                    CreateWrapperFromElements(info, cache, element.Children, true, ElementWrapper.GetElementName(element));
                }
                else
                {
                    AddWrapper(info, cache, element, isLocal, false, false, null);
                    if (isLocal)
                        return;
                    if (!(element is ISourceFile) && !(element is INamespaceElement) && !(element is ITypeElement) && !(element.ElementType == LanguageElementType.Literal) && !(element.ElementType == LanguageElementType.Parameter))
                        return;
                    CreateWrapperFromElements(info, cache, element.Children, false, null);
                }
            }
        }

        /// <summary>
        /// Children are always passed as non-local, even when their parent was reached as a local.
        /// </summary>
        private void CreateWrapperFromElements(SourceInfo info, UpperCaseLettersCache cache, IElementCollection elements, bool insideJsClassInitializer, string activeJsClassName)
        {
            if (elements == null)
                return;
            int count = elements.Count;
            for (int i = 0; i < count; i++)
                this.CreateWrapperFromElement(info, cache, elements[i], false, insideJsClassInitializer, activeJsClassName);
        }

        /// <summary>
        /// Walks the project's root symbols, then, for JavaScript files only, the lite elements
        /// held in each file's references table. Table entries that are not a FileReferencesCache
        /// are skipped.
        /// </summary>
        private void LoadProject(SourceInfo info, UpperCaseLettersCache cache, ProjectElement project)
        {
            if (project == null)
                return;
            CreateWrapperFromElements(info, cache, project.SourceModel.RootProjectSymbols, false, null);
            foreach (object key in project.SourceModel.FileTables.Keys)
            {
                SourceFile file = key as SourceFile;
                if (file != null && SourceInfo.IsJavaScriptFile(file))
                {
                    FileReferencesCache fileReferences = project.SourceModel.FileTables[file] as FileReferencesCache;
                    if (cache != null && fileReferences != null)
                        CreateWrapperFromElements(info, cache, fileReferences.LiteElements, false, null);
                }
            }
        }

        private void LoadElementsFromActiveProject(SourceInfo info, UpperCaseLettersCache cache)
        {
            LoadProject(info, cache, info.ActiveProject);
        }

        /// <summary>
        /// Walks only the file's top-level nodes and leaves deeper elements to the recursion. A
        /// node that is not an IElement arrives as null and is ignored there.
        /// </summary>
        private void LoadElementsFromSourceFile(SourceFile file, SourceInfo info, UpperCaseLettersCache cache)
        {
            if (file == null)
                return;
            int count = file.NodeCount;
            for (int i = 0; i < count; i++)
                this.CreateWrapperFromElement(info, cache, file.Nodes[i] as IElement, false, false, null);
        }

        private void LoadElementsFromActiveFile(SourceInfo info, UpperCaseLettersCache cache)
        {
            SourceFile activeSourceFile = info.ActiveFile;
            if (activeSourceFile == null)
                return;
            this.LoadElementsFromSourceFile(activeSourceFile, info, cache);
        }

        /// <summary>
        /// Loads every project of the active solution in index order inside a profiling task. The
        /// second task is ended at once and only records, in its name, the number of file groups,
        /// not the number of elements; both tasks are skipped when profiling is unavailable.
        /// </summary>
        private void LoadElementsFromActiveSolution(SourceInfo info, UpperCaseLettersCache cache)
        {
            IProfilingTask task = DevExpress.CodeRush.Core.CodeRush.Profiling != null ? DevExpress.CodeRush.Core.CodeRush.Profiling.Task("QuickNav: LoadElementsFromActiveSolution") : null;
            try
            {
                SolutionElement activeSolution = info.ActiveSolution;
                if (activeSolution == null)
                    return;
                int projectsCount = activeSolution.ProjectElements.Count;
                for (int i = 0; i < projectsCount; i++)
                    LoadProject(info, cache, activeSolution.ProjectElements[i] as ProjectElement);
            }
            finally
            {
                if (task != null)
                    DevExpress.CodeRush.Core.CodeRush.Profiling.EndTask(task);
                IProfilingTask task1 = DevExpress.CodeRush.Core.CodeRush.Profiling != null ? DevExpress.CodeRush.Core.CodeRush.Profiling.Task(string.Format("QuickNav: LogTask - ElementsCount:{0}", (_Elements != null) ? _Elements.Count : 0)) : null;
                if (task1 != null)
                    DevExpress.CodeRush.Core.CodeRush.Profiling.EndTask(task1);
            }
        }

        /// <summary>
        /// Brings the active solution's project symbols up to date before project-wide walks; does
        /// nothing when no solution is open.
        /// </summary>
        private void SyncCache()
        {
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution != null)
                solution.SyncProjectSymbols();
        }

        /// <summary>
        /// CurrentNamespace and CurrentProject both walk the whole active project, and
        /// CurrentSolution and AllFiles both walk the whole solution. Symbol sync runs only for
        /// CurrentProject, CurrentSolution and AllFiles.
        /// </summary>
        private void LoadElements(LocationFilters filter, SourceInfo info, UpperCaseLettersCache cache)
        {
            if (filter == LocationFilters.CurrentProject || filter == LocationFilters.CurrentSolution || filter == LocationFilters.AllFiles)
            {
                SyncCache();
            }

            switch (filter)
            {
                case LocationFilters.Empty:
                case LocationFilters.Invalid:

                    break;
                case LocationFilters.CurrentFile:
                    LoadElementsFromActiveFile(info, cache);
                    break;
                case LocationFilters.CurrentNamespace:
                case LocationFilters.CurrentProject:
                    LoadElementsFromActiveProject(info, cache);
                    break;
                case LocationFilters.CurrentSolution:
                case LocationFilters.AllFiles:
                    LoadElementsFromActiveSolution(info, cache);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Wraps each variable of the active method or property and, for methods only, each
        /// parameter, all marked as local so that none of them is descended into. Does nothing when
        /// the caret is outside a member.
        /// </summary>
        private void FillLocalVariables(SourceInfo info, UpperCaseLettersCache cache)
        {
            Member currentMemberOrProperty = info.ActiveMethodOrProperty;
            if (currentMemberOrProperty == null)
                return;
            foreach (LanguageElement variable in currentMemberOrProperty.AllVariables)
            {
                this.CreateWrapperFromElement(info, cache, variable, true, false, null);
            }
            if (currentMemberOrProperty is Method)
                foreach (LanguageElement parameter in ((Method)(currentMemberOrProperty)).AllParameters)
                {
                    this.CreateWrapperFromElement(info, cache, parameter, true, false, null);
                }
        }

        /// <summary>
        /// Reduces the scopes Supplement loads to three: Invalid, Empty and CurrentFile pass
        /// through, CurrentNamespace becomes CurrentProject, and every other value becomes
        /// AllFiles.
        /// </summary>
        private LocationFilters CorrectFilter(LocationFilters filter)
        {
            if ((filter == LocationFilters.Invalid) || (filter == LocationFilters.Empty) || (filter == LocationFilters.CurrentFile))
                return filter;
            if (filter == LocationFilters.CurrentNamespace)
                return LocationFilters.CurrentProject;
            return LocationFilters.AllFiles;
        }

        /// <summary>
        /// Orders scopes from narrow to wide for Supplement's comparison; unknown values weigh -1,
        /// like Empty, so they never trigger a load.
        /// </summary>
        private int GetLocationWeight(LocationFilters filters)
        {
            switch (filters)
            {
                case LocationFilters.Invalid:
                case LocationFilters.Empty:
                    return -1;
                case LocationFilters.CurrentFile:
                    return 0;
                case LocationFilters.CurrentNamespace:
                    return 1;
                case LocationFilters.CurrentProject:
                    return 2;
                case LocationFilters.CurrentSolution:
                    return 3;
                case LocationFilters.AllFiles:
                    return 4;
                default:
                    return -1;
            }
        }


        /// <summary>
        /// Adds a wrapper for each non-generated source file itself; its members are not walked
        /// here.
        /// </summary>
        private void LoadFiles(SourceInfo info, UpperCaseLettersCache cache, ProjectElement project)
        {
            if (project == null)
                return;
            foreach (object item in project.AllFiles)
            {
                SourceFile file = item as SourceFile;
                if ((file != null) && !file.IsGenerated)
                {
                    AddWrapper(info, cache, file, false, false, false, null);
                }
            }
        }

        private void LoadFiles(SourceInfo info, UpperCaseLettersCache cache, SolutionElement solution)
        {
            if (solution == null)
                return;
            foreach (ProjectElement project in solution.AllProjects)
            {
                LoadFiles(info, cache, project);
            }
        }

        /// <summary>
        /// Takes the solution from the parser service rather than from the SourceInfo, which only
        /// feeds the "in active" flags and is cleared afterwards.
        /// </summary>
        private void LoadFiles(SourceInfo sourceInfo)
        {
            UpperCaseLettersCache cache = new UpperCaseLettersCache();
            try
            {
                SolutionElement solution = DevExpress.CodeRush.StructuralParser.ParserServices.SourceModelService.ActiveSolution;
                LoadFiles(sourceInfo, cache, solution);
            }
            finally
            {
                sourceInfo.Clear();
            }
        }
        #endregion

        /// <summary>
        /// With a current SynchronizationContext, creation of the SourceInfo is posted to that
        /// context; with none, the instance is created directly on the calling thread.
        /// </summary>
        private static SourceInfo GetSourceInfo()
        {
            SourceInfo result = null;
            System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(delegate(object arg)
                {
                    result = SourceInfo.CreateInstance(false);
                },
                null);
            }
            else
            {
                result = SourceInfo.CreateInstance(false);
            }
            return result;
        }
        /// <summary>
        /// Runs on the worker thread and holds the lock on _Elements throughout. It always loads
        /// the AllFiles scope plus the active member's locals. It then empties the exclusion queue,
        /// because the fresh load already covers those files, sets IsLoaded and raises Loaded. An
        /// exception from the load is caught here, leaving IsLoaded false.
        /// </summary>
        private void LoadElements(object param)
        {
            lock (_Elements)
            {
                try
                {
                    LocationFilters defaultFilter = LocationFilters.AllFiles;
                    SourceInfo info = GetSourceInfo();
                    UpperCaseLettersCache cache = new UpperCaseLettersCache();
                    _Elements.Clear();
                    _AllElements.Clear();
                    try
                    {
                        this.FillLocalVariables(info, cache);
                        this.LoadElements(defaultFilter, info, cache);
                        _ExcludedFiles.Clear();
                        _IsLoaded = true;
                        this.OnLoaded();
                    }
                    finally
                    {
                        info.Clear();
                    }
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Runs only when ExcludeFile has queued paths. It reparses changed text, syncs symbols,
        /// then reloads each queued file still found in the active solution, appending its wrappers
        /// again. The queue is emptied even if reloading throws, so each exclusion triggers at most
        /// one reload.
        /// </summary>
        private void ValidateElementsIfNeeded()
        {
            if (_ExcludedFiles.Count == 0)
                return;
            try
            {
                CodeRush.Source.ParseIfTextChanged();
                this.SyncCache();
                SolutionElement solution = CodeRush.Source.ActiveSolution;
                SourceInfo sourceInfo = SourceInfo.CreateInstance(true);
                try
                {
                    UpperCaseLettersCache cache = new UpperCaseLettersCache();
                    foreach (string filePath in _ExcludedFiles)
                    {
                        SourceFile file = solution.FindSourceFile(filePath);
                        if (file != null)
                            this.LoadElementsFromSourceFile(file, sourceInfo, cache);
                    }
                }
                finally
                {
                    sourceInfo.Clear();
                }
            }
            finally
            {
                _ExcludedFiles.Clear();
            }
        }

        /// <summary>
        /// Handlers run on whichever thread calls this, which is the worker thread during a
        /// background load.
        /// </summary>
        protected void OnLoaded()
        {
            if (Loaded != null)
                Loaded(this, EventArgs.Empty);
        }

        #region IEnumerable<ElementWrapper> Members

        /// <summary>
        /// Queued files are reloaded first so the enumerator sees them; the enumerator walks the
        /// live list rather than a copy.
        /// </summary>
        public IEnumerator<ElementWrapper> GetEnumerator()
        {
            ValidateElementsIfNeeded();
            return _AllElements.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Tree node painter for wrapper entries that never draws the qualifier and always draws the
    /// node info.
    /// </summary>
    public class ElementWrapperPainter : TreeListNodePainter
    {
        public ElementWrapperPainter(UpperCaseLettersCache cache, string name)
            : base(cache, name)
        {
        }

        #region Overrides Methods

        protected override bool CanDrawQualifier()
        {
            return false;
        }

        protected override bool CanDrawNodeInfo()
        {
            return true;
        }

        #endregion
    }

}
