/*
 * Models one project inside the parsed solution tree. The project's disk files live in a lazily
 * created SourceFileManager, its assembly references are kept as detail nodes, and a lazily
 * created ProjectSourceModelCache owns the project symbols, per-file reference tables and assembly
 * metadata. Loading walks EnvDTE project items recursively, turning physical files into disk files
 * and adding XAML-generated companions under the obj folder; removals, renames and file-change
 * notices go back through the same manager, invalidate symbols and raise events. Full-name lookups
 * try project symbols first, then referenced projects, then referenced assemblies, with fallbacks
 * through root-namespace prefixes, parent namespaces and using lists. Project properties are read
 * from EnvDTE on demand and cached in fields, and Close clears references and the cache so
 * SourceModel then returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser.Resolving;
using DevExpress.CodeRush.Text;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.Projects;

namespace DevExpress.CodeRush.StructuralParser
{
    public partial class ProjectElement : PathElement, IProjectElement, IHasAttributes
    {
        private static bool _UsingCodeModel;
        /// <summary>
        /// Process-wide switch read by CreateSourceModel; when it is false no cache is ever built,
        /// so SourceModel stays null for every project and each lookup guarded on it returns null
        /// or an empty result.
        /// </summary>
        private static bool _UseSourceModelCache = true;
        private const string STR_Dot = ".";
        /// <summary>
        /// Folder name inserted between the cache storage root and the hashed project path in
        /// GetStorageBasePath.
        /// </summary>
        private const string STR_ProjectsFolder = "Projects";
        /// <summary>
        /// EnvDTE project property name read by the DefaultNamespace getter through
        /// GetPropertyValue.
        /// </summary>
        private const string STR_DefaultNamespace = "DefaultNamespace";
        /// <summary>
        /// EnvDTE project property name read by GetRootNamespaceValue when
        /// UpdateRootNamespaceIfNecessary checks for a changed root namespace.
        /// </summary>
        private const string STR_RootNamespace = "RootNamespace";
        /// <summary>
        /// EnvDTE project property name read lazily by the AssemblyName getter.
        /// </summary>
        private const string STR_AssemblyName = "AssemblyName";
        private OptionStrict _OptionStrict;
        private OptionInfer _OptionInfer;
        private OptionExplicit _OptionExplicit;
        /// <summary>
        /// Project kind string set by the constructor or SetKind; AssemblyReferences compares it
        /// with one fixed GUID, and IsMiscProject, IsUnmodeledProject and IsValidProject pass it to
        /// EnvDTEUtils.
        /// </summary>
        private string _Kind;
        /// <summary>
        /// Raw list of project type GUIDs; ContainsProjectTypeGuid upper-cases it and does a
        /// substring search, so the format of the list does not matter as long as each GUID appears
        /// whole.
        /// </summary>
        private string _ProjectTypeGuids;
        /// <summary>
        /// Project file path; SetFullName mirrors it into the base FilePath, which GetFullPath,
        /// BuildFilePath, GetProjectRoot and GetStorageBasePath read.
        /// </summary>
        private string _FullName;
        /// <summary>
        /// Null means the project has no root namespace (HasRootNamespace). SetRootNamespace sets
        /// it directly, and UpdateRootNamespaceIfNecessary replaces it only when both the old and
        /// new values are non-null.
        /// </summary>
        private string _RootNamespace;
        /// <summary>
        /// Cache for DefaultNamespace; stays null until a non-null property value is read, and
        /// UpdateCachedPropertiesValues resets it so the next read goes back to EnvDTE.
        /// </summary>
        private string _DefaultNamespace;
        /// <summary>
        /// Cache for AssemblyName; it goes with _AssemblyNameLoaded because null is a valid cached
        /// result and cannot mean "not yet read".
        /// </summary>
        private string _AssemblyName;
        private bool _AssemblyNameLoaded;
        private string _Language;
        private bool _IsClosed;
        /// <summary>
        /// Cached answer for IsCaseSensitiveLanguage; _IsCaseSensitiveLanguageSet marks it valid,
        /// and both are copied by CloneDataFrom.
        /// </summary>
        private bool _IsCaseSensitiveLanguage;
        private bool _IsCaseSensitiveLanguageSet;
        private bool _IsWebSite;
        private bool _IsCPSProject;
        private bool _NotImportStdLib;
        /// <summary>
        /// Set only after LoadWebProjectAssemblyReferences has added at least one reference; until
        /// then every read of AssemblyReferences on a web site retries the load.
        /// </summary>
        private bool _WebAssembliesLoaded;
        /// <summary>
        /// Set in a finally block, so the CPS reference load runs at most once per project even
        /// when it fails or finds no EnvDTE project.
        /// </summary>
        private bool _CPSAssembliesLoaded;
        /// <summary>
        /// Tri-state cache: no value means not computed yet; SupportsRootNamespace fills it on
        /// first read and never recomputes it.
        /// </summary>
        private bool? _SupportsRootNamespace;
        private FrameworkVersion _TargetFramework;
        private StringCollection _ImportedNamespaces;
        private StringCollection _ImportedConfigNamespaces;
        /// <summary>
        /// Created on demand by GetSourceModelCache under lock(this), released by
        /// ClearSourceModelCache and never recreated after Close because _IsClosed short-circuits
        /// creation.
        /// </summary>
        private ProjectSourceModelCache _SourceModel;
        /// <summary>
        /// Holds every disk file of the project; created on first access through DiskFilesManager,
        /// while AllFiles and AllFilesCount report empty instead of forcing creation.
        /// </summary>
        private SourceFileManager _DiskFilesManager;
        /// <summary>
        /// Created on first access through the DiskFilesWatcher property;
        /// LoadDiskFiles(EnvDTE.Project) starts it and Close stops it.
        /// </summary>
        private DiskFilesWatcher _DiskFilesWatcher;
        /// <summary>
        /// Preprocessor symbols mapped to values; _Defines caches its keys as an array and is reset
        /// to null whenever the dictionary is replaced, cleared or filled by
        /// SetDefinesCore(string[]).
        /// </summary>
        private Dictionary<string, object> _ValueDefines;
        private string[] _Defines;
        /// <summary>
        /// Captured from the EnvDTE project properties when LoadDiskFiles(EnvDTE.Project) runs;
        /// exposed internally through FullPathPropertyValue.
        /// </summary>
        private string _FullPathPropertyValue;
        /// <summary>
        /// Defaults to true. When false, GetFullPath treats FilePath itself as the project
        /// directory and CanUseAspImportedNamespaces reports true.
        /// </summary>
        private bool _HasProjectFile = true;
        /// <summary>
        /// Read by CreateSourceModel; when false the new cache skips LoadCoreAssembly.
        /// </summary>
        private bool _NeedLoadCoreAssembly = true;
        /// <summary>
        /// Starts as CLRSupport and changes only through SetCLRSupport or UpdateCLRSupportType; the
        /// CLRSupport setter writes the EnvDTE property without touching this field.
        /// </summary>
        private CLRSupportType _CLRSupport = CLRSupportType.CLRSupport;

        /// <summary>
        /// Filter used by FilterDiskFiles: it receives a disk file and its reference table and
        /// returns null to leave the file out, or a FilteredSourceFile carrying the matching lines.
        /// </summary>
        private delegate FilteredSourceFile DiskFileFilterPredicate(SourceFile file, FileReferencesCache table);

        /// <summary>
        /// Raised by RemoveDiskFile after the file has left the manager and its symbols have been
        /// cleared.
        /// </summary>
        public event EventHandler<SourceFileRemovedEventArgs> SourceFileRemoved;
        /// <summary>
        /// Raised by RenameDiskFile after the manager has renamed the file.
        /// </summary>
        public event EventHandler<SourceFileRenamedEventArgs> SourceFileRenamed;

        /// <summary>
        /// Used by Clone; the imported-namespace collections stay null here and CloneDataFrom fills
        /// them from the source project.
        /// </summary>
        public ProjectElement()
        {
            ProjectIsParsed = false;
        }

        public ProjectElement(string name)
            : this(name, string.Empty)
        {
        }

        public ProjectElement(string name, string fullName)
            : this(name, fullName, string.Empty)
        {
        }

        /// <summary>
        /// Main constructor: SetFullName also sets the base FilePath, and both imported-namespace
        /// collections start empty so AddImportedNamespace can be called at once.
        /// </summary>
        public ProjectElement(string name, string fullName, string kind)
        {
            InternalName = name;
            SetKind(kind);
            SetFullName(fullName);
            _ImportedNamespaces = new StringCollection();
            _ImportedConfigNamespaces = new StringCollection();
            ProjectIsParsed = false;
        }

        /// <summary>
        /// The VB runtime is wanted for web sites, or when the global language service reports
        /// IsBasic; the project's own Language is not consulted.
        /// </summary>
        private bool NeedToLoadVBRuntimeAssembly()
        {
            if (_IsWebSite)
                return true;
            if (!ParserServices.HasLanguageService)
                return false;
            return ParserServices.LanguageService.IsBasic;
        }

        /// <summary>
        /// Builds the cache in a fixed order: core assembly (if NeedLoadCoreAssembly), the VB
        /// runtime when needed, then the language's default references for this project's Language.
        /// Returns null when UseSourceModelCache is off.
        /// </summary>
        private ProjectSourceModelCache CreateSourceModel(ScopeOptions options)
        {
            if (!_UseSourceModelCache)
                return null;
            ProjectSourceModelCache sourceModel = new ProjectSourceModelCache(this, IsCaseSensitiveLanguage);
            if (_NeedLoadCoreAssembly)
                sourceModel.LoadCoreAssembly(options);
            if (NeedToLoadVBRuntimeAssembly())
            {
                bool loaded = sourceModel.LoadVBRuntimeAssembly(options);
                // If the runtime cannot be loaded directly, it is added as a by-name reference so
                // the cache can still try to resolve it.
                if (!loaded)
                {
                    StringCollection names = new StringCollection();
                    names.Add("Microsoft.VisualBasic");
                    sourceModel.AddAssemblyReferencesByName(names);
                }
            }
            if (ParserServices.HasLanguageService)
            {
                ILanguageService languageService = ParserServices.LanguageService;
                StringCollection defaultReferences = languageService.GetDefaultAssemblyReferences(Language);
                sourceModel.AddAssemblyReferencesByName(defaultReferences);
            }
            return sourceModel;
        }

        /// <summary>
        /// Adds each top-level item of an EnvDTE project through AddProjectItem; EnvDTE collections
        /// are 1-based, so the loop runs from 1 to Count inclusive.
        /// </summary>
        private void LoadSubProjects(EnvDTE.Project project)
        {
            if (project == null)
                return;
            EnvDTE.ProjectItems items = GetProjectItems(project);
            if (items == null)
                return;
            int count = items.Count;
            if (count == 0)
                return;
            for (int i = 1; i <= count; i++)
            {
                EnvDTE.ProjectItem item = items.Item(i);
                AddProjectItem(item);
            }
        }

        /// <summary>
        /// Only items that are themselves EnvDTE.Project objects are loaded, through the language
        /// service, and attached as child nodes.
        /// </summary>
        private void LoadSubProject(EnvDTE.ProjectItem projectItem)
        {
            if (projectItem == null)
                return;
            EnvDTE.Project project = projectItem as EnvDTE.Project;
            if (project == null)
                return;
            ProjectElement subProject = LoadProject(project);
            AddNode((LanguageElement)subProject);
        }

        private void RemoveDiskFiles(EnvDTE.Project project)
        {
            if (project == null)
                return;
            EnvDTE.ProjectItems items = GetProjectItems(project);
            RemoveDiskFiles(items);
        }

        private void LoadDiskFiles(EnvDTE.ProjectItem projectItem)
        {
            LoadDiskFiles((NodeList)null, projectItem);
        }

        /// <summary>
        /// Any exception while reading the item's children is swallowed and reported as null, so
        /// callers handle an inaccessible item the same way as one without children.
        /// </summary>
        private EnvDTE.ProjectItems GetProjectItems(EnvDTE.ProjectItem projectItem)
        {
            try
            {
                EnvDTE.ProjectItems items = projectItem.ProjectItems;
                if (items == null)
                    return null;
                return new ProjectItemsWrapper(items);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same wrapping as the ProjectItem overload: a failing COM call gives null rather than an
        /// exception.
        /// </summary>
        private EnvDTE.ProjectItems GetProjectItems(EnvDTE.Project project)
        {
            try
            {
                EnvDTE.ProjectItems items = project.ProjectItems;
                if (items == null)
                    return null;
                return new ProjectItemsWrapper(items);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Resolves the item's children (null on failure) and loads them into the optional
        /// collector; a null item does nothing.
        /// </summary>
        private void LoadDiskFiles(NodeList collector, EnvDTE.ProjectItem projectItem)
        {
            if (projectItem == null)
                return;
            EnvDTE.ProjectItems items = GetProjectItems(projectItem);
            LoadDiskFiles(collector, items);
        }

        private void RemoveDiskFiles(EnvDTE.ProjectItem projectItem)
        {
            if (projectItem == null)
                return;
            EnvDTE.ProjectItems items = GetProjectItems(projectItem);
            RemoveDiskFiles(items);
        }

        private void LoadDiskFiles(EnvDTE.ProjectItems items)
        {
            LoadDiskFiles((NodeList)null, items);
        }

        /// <summary>
        /// Each child goes through AddProjectItem, which recurses into nested items, so a whole
        /// folder tree is loaded from one call.
        /// </summary>
        private void LoadDiskFiles(NodeList collector, EnvDTE.ProjectItems items)
        {
            if (items == null)
                return;
            foreach (EnvDTE.ProjectItem item in items)
                AddProjectItem(collector, item);
        }

        /// <summary>
        /// Each child goes through RemoveProjectItem, which itself recurses into non-file items.
        /// </summary>
        private void RemoveDiskFiles(EnvDTE.ProjectItems items)
        {
            if (items == null)
                return;
            foreach (EnvDTE.ProjectItem item in items)
                RemoveProjectItem(item);
        }

        /// <summary>
        /// Strips the root namespace and its dot from a full name: with root "A.B", "A.B.C" becomes
        /// "C", "A.B" stays "A.B", and "X.C" is returned unchanged. Empty input gives null.
        /// </summary>
        private string RemoveRootNamespacePrefix(string fullName)
        {
            if (fullName == null || fullName.Length == 0)
                return null;
            if (!HasRootNamespace)
                return fullName;
            if (fullName == RootNamespace)
                return fullName;
            if (!fullName.StartsWith(RootNamespace))
                return fullName;
            return fullName.Substring(RootNamespace.Length + 1);
        }

        /// <summary>
        /// The shared parse worker is global, so any project's parsing makes every symbol lookup
        /// here return "not found".
        /// </summary>
        private bool ParserThreadIsActive()
        {
            return ParseWorkerThread.Instance.IsParsing;
        }

        /// <summary>
        /// Polls until the worker has neither an active parse nor queued files, bounded by 60000
        /// one-millisecond sleeps; each Sleep(1) can last longer, so the real wait can exceed a
        /// minute.
        /// </summary>
        private void WaitForCacheParsingThreadIfNeeded()
        {
            ParseWorkerThread parseThread = ParseWorkerThread.Instance;
            for (int i = 0; i < 60000 && (parseThread.IsParsing || parseThread.HasFilesToParse); i++)
                Thread.Sleep(1);
        }

        /// <summary>
        /// Tries the name under each leading part of the root namespace, shortest first: with root
        /// "A.B" and name "C" it looks up "A.C" and then "A.B.C" in ProjectSymbols and returns the
        /// first hit.
        /// </summary>
        private IElement FindElementUsingRootNamespace(string fullName)
        {
            if (fullName == null || fullName.Length == 0)
                return null;
            if (!SupportsRootNamespace)
                return null;
            string rootNamespace = RootNamespace;
            if (rootNamespace == null || rootNamespace.Length == 0)
                return null;
            string[] parts = rootNamespace.Split(new char[] { '.' });
            string prefix = string.Empty;
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                if (i == 0)
                    prefix = part;
                else
                    prefix = prefix + "." + part;
                string candidate = prefix + "." + fullName;
                object found = ProjectSymbols[candidate];
                if (found != null)
                    return found as IElement;
            }
            return null;
        }

        /// <summary>
        /// Uses the default ProjectSymbols table; returns null while the parser runs, otherwise
        /// syncs the cache first so recently parsed files are included.
        /// </summary>
        private IElement FindElementByFullNameInsideProjectSymbols(string fullName)
        {
            if (ParserThreadIsActive())
                return null;
            SyncProjectSymbols();
            if (ProjectSymbols == null)
                return null;
            return FindElementByFullNameInsideProjectSymbols(fullName, ProjectSymbols);
        }

        private IElement FindElementByFullNameInsideProjectSymbols(string fullName, bool isCaseSensitive)
        {
            if (ParserThreadIsActive())
                return null;
            // Sync runs before reading the table so that symbols from files parsed since the last
            // lookup are present.
            SyncProjectSymbols();
            if (ProjectSymbols == null)
                return null;
            // The table is chosen by case sensitivity from the cache, not the default
            // ProjectSymbols table checked just above.
            return FindElementByFullNameInsideProjectSymbols(fullName, SourceModel.GetProjectSymbols(isCaseSensitive));
        }

        /// <summary>
        /// Direct key lookup first; on a miss it falls back to the root-namespace prefixes, which
        /// always search the default ProjectSymbols table rather than the one passed in.
        /// </summary>
        private IElement FindElementByFullNameInsideProjectSymbols(string fullName, HybridObjectStorage projectSymbols)
        {
            if (fullName == null || fullName.Length == 0)
                return null;
            if (projectSymbols == null)
                return null;
            if (ParserThreadIsActive())
                return null;
            object found = projectSymbols[fullName];
            if (found != null)
                return found as IElement;
            return FindElementUsingRootNamespace(fullName);
        }

        /// <summary>
        /// Same lookup as the HybridObjectStorage overload but over a Hashtable.
        /// </summary>
        private IElement FindElementByFullNameInsideProjectSymbols(string fullName, Hashtable projectSymbols)
        {
            if (fullName == null || fullName.Length == 0)
                return null;
            if (projectSymbols == null)
                return null;
            if (ParserThreadIsActive())
                return null;
            object found = projectSymbols[fullName];
            if (found != null)
                return found as IElement;
            return FindElementUsingRootNamespace(fullName);
        }

        /// <summary>
        /// Extension methods declared in this project's own sources; null while the parser is busy.
        /// </summary>
        private IElementCollection FindExtensionMethodsInsideProject(ISourceTreeResolver resolver, string nameSpace, string name, bool isCaseSensitive)
        {
            if (ParserThreadIsActive())
                return null;
            SyncProjectSymbols();
            return SourceModel.FindExtensionMethodsInsideProject(resolver, nameSpace, name, isCaseSensitive);
        }

        /// <summary>
        /// Returns the first referenced project whose search is non-empty, not a union across
        /// projects; only project references are considered.
        /// </summary>
        private IElementCollection FindExtensionMethodsInsideReferencedProjects(ISourceTreeResolver resolver, string nameSpace, string name, bool isCaseSensitive)
        {
            for (int count = AssemblyReferences.Count, i = 0; i < count; i++)
            {
                AssemblyReference reference = (AssemblyReference)AssemblyReferences[i];
                if (reference.IsProjectReference)
                {
                    ProjectElement referencedProject = GetReferencedProject(reference);
                    if (referencedProject != null)
                    {
                        IElementCollection methods = referencedProject.FindExtensionMethodsInsideProject(resolver, nameSpace, name, isCaseSensitive);
                        if (methods != null && methods.Count > 0)
                            return methods;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Combines referenced-project results with the cache's assembly results; always returns a
        /// collection, possibly empty.
        /// </summary>
        private IElementCollection FindExtensionMethodsInsideAssemblies(ISourceTreeResolver resolver, string nameSpace, string name, bool isCaseSensitive)
        {
            IElementCollection result = new IElementCollection();
            IElementCollection methods = FindExtensionMethodsInsideReferencedProjects(resolver, nameSpace, name, isCaseSensitive);
            if (methods != null && methods.Count > 0)
                result.AddRange((IEnumerable<IElement>)methods);
            methods = SourceModel.FindExtensionMethodsInsideAssemblies(resolver, nameSpace, name, isCaseSensitive);
            if (methods != null && methods.Count > 0)
                result.AddRange((IEnumerable<IElement>)methods);
            return result;
        }

        private IElement FindTypeOrNamespaceByFullNameInternal(string fullName, bool caseSensitive)
        {
            if (fullName == null || fullName.Length == 0)
                return null;
            return FindElementByFullNameInsideProjectSymbols(fullName, caseSensitive);
        }

        private IElement FindElementInsideNamespaceInternal(string namespaceFullName, string name)
        {
            return FindElementInsideNamespaceInternal(namespaceFullName, name, IsCaseSensitiveLanguage);
        }

        /// <summary>
        /// Builds "namespace.name" (or just name when the namespace is null or empty), searches
        /// project symbols, then assemblies with caching on. Example: "A.B" and "C" look up
        /// "A.B.C". Assemblies are skipped only when the namespace is null.
        /// </summary>
        private IElement FindElementInsideNamespaceInternal(string namespaceFullName, string name, bool isCaseSensitive)
        {
            if (name == string.Empty)
                return null;
            string fullName = name;
            if (namespaceFullName != null && namespaceFullName.Length > 0)
                fullName = namespaceFullName + "." + name;
            IElement element = FindElementByFullNameInsideProjectSymbols(fullName, isCaseSensitive);
            if (element != null)
                return element;
            if (namespaceFullName != null)
            {
                element = FindByFullNameInsideAssemblies(fullName, true, isCaseSensitive);
                if (element != null)
                    return element;
            }
            return null;
        }

        /// <summary>
        /// Drops the last dotted segment: "A.B.C" gives "A.B", "A" gives "", and ".A" also gives ""
        /// because a dot at index 0 counts as none.
        /// </summary>
        private string GetParentName(string name)
        {
            if (name == null || name.Length == 0)
                return string.Empty;
            int lastDot = name.LastIndexOf(".");
            if (lastDot <= 0)
                return string.Empty;
            return name.Substring(0, lastDot);
        }

        /// <summary>
        /// Walks outward from the start element's namespace: for "A.B.C" it tries "A.B.C", "A.B",
        /// then "A". At each level using declarations in that namespace come before the namespace's
        /// own members.
        /// </summary>
        private IElement FindInParentNamespaceInternal(IElement start, string name)
        {
            if (start == null || start.ParentNamespace == null)
                return null;
            string namespaceName = ((IElement)start.ParentNamespace).FullName;
            if (namespaceName == null || namespaceName.Length == 0)
                return null;
            string current = namespaceName;
            // Case sensitivity follows the start element's language, which may differ from the
            // project language.
            bool isCaseSensitive = IsCaseSensitive(start);
            for (; current.Length > 0; current = GetParentName(current))
            {
                IElement element = FindInNestedUsingDeclarations(start, current, name);
                if (element != null)
                    return element;
                element = FindElementInsideNamespaceInternal(current, name, isCaseSensitive);
                if (element != null)
                    return element;
            }
            return null;
        }

        /// <summary>
        /// Resolves the namespace element by name in project symbols; when it is not found the
        /// overload below returns null.
        /// </summary>
        protected virtual IElement FindInNestedUsingDeclarations(IElement start, string namespaceName, string name)
        {
            IElement namespaceElement = FindElementByFullNameInsideProjectSymbols(namespaceName);
            return FindInNestedUsingDeclarations(start, namespaceElement as INamespaceElement, name, namespaceName);
        }

        /// <summary>
        /// Recursively collects namespace references, written directly or through using
        /// declarations, from a namespace and its nested namespaces, keeping only those whose first
        /// file is the given file. Returns null only when the namespace has no children collection.
        /// </summary>
        private IElementCollection FindReferencedNamespacesInFile(INamespaceElement namespaceElement, ISourceFile firstFile)
        {
            IEnumerable<IElement> children = GetChildren(namespaceElement);
            if (children == null)
                return null;
            IElementCollection result = new IElementCollection();
            foreach (IElement child in children)
            {
                INamespaceElement nestedNamespace = child as INamespaceElement;
                if (nestedNamespace != null)
                {
                    IElementCollection nested = FindReferencedNamespacesInFile(nestedNamespace, firstFile);
                    if (nested != null && nested.Count > 0)
                        result.AddRange((IEnumerable<IElement>)nested);
                }
                else
                {
                    INamespaceReference namespaceReference = child as INamespaceReference;
                    if (namespaceReference == null)
                    {
                        IUsingDeclarationStatement usingDeclaration = child as IUsingDeclarationStatement;
                        if (usingDeclaration == null)
                            continue;
                        namespaceReference = usingDeclaration.NamespaceReference;
                    }
                    if (namespaceReference != null)
                    {
                        ISourceFile referenceFile = ((IElement)namespaceReference).FirstFile;
                        if (referenceFile == firstFile)
                            result.Add((IElement)namespaceReference);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the list of namespaces imported in the start element's own file within this
        /// namespace and searches them for the name.
        /// </summary>
        private IElement FindInNestedUsingDeclarations(IElement start, INamespaceElement namespaceElement, string name, string fullNamespaceName)
        {
            if (start == null || string.IsNullOrEmpty(name) || namespaceElement == null)
                return null;
            IEnumerable<IElement> children = GetChildren(namespaceElement);
            if (children == null)
                return null;
            ISourceFile firstFile = start.FirstFile;
            StringCollection usingList = new StringCollection();
            IElementCollection references = FindReferencedNamespacesInFile(namespaceElement, firstFile);
            // The collection is non-null here because FindReferencedNamespacesInFile returns null
            // only for a null child list, which was already ruled out.
            for (int i = 0; i < references.Count; i++)
            {
                INamespaceReference namespaceReference = references[i] as INamespaceReference;
                if (namespaceReference != null)
                    usingList.Add(((IElement)namespaceReference).Name);
            }
            return FindInUsingList(start, usingList, name, fullNamespaceName);
        }

        private IEnumerable<IElement> GetChildren(INamespaceElement element)
        {
            if (element == null)
                return null;
            return ((IElement)element).AllChildren;
        }

        /// <summary>
        /// Scans usings last to first, trying "using.name" and then "namespace.using.name".
        /// Example: namespace "A", using "B", name "C" tries "B.C" then "A.B.C". The parameter
        /// element is reused as the loop result, after case sensitivity and skipNamespaces have
        /// been read from it.
        /// </summary>
        private IElement FindInUsingList(IElement element, StringCollection usingList, string name, string fullNamespaceName)
        {
            if (usingList == null)
                return null;
            int lastIndex = usingList.Count - 1;
            if (lastIndex < 0)
                return null;
            bool isCaseSensitive = IsCaseSensitive(element);
            bool skipNamespaces = SourceTreeResolver.CheckSkipNamespaces(element);
            for (int i = usingList.Count - 1; i >= 0; i--)
            {
                string usingName = usingList[i];
                string fullName = SourceTreeResolver.GetFullName(new string[] { usingName, name });
                string nestedFullName = SourceTreeResolver.GetFullName(new string[] { fullNamespaceName, usingName, name });
                element = FindElementByFullName(fullName, true, false, isCaseSensitive);
                if (element == null)
                    element = FindElementByFullName(nestedFullName, true, false, isCaseSensitive);
                // A hit counts only if it is not a namespace when namespaces are skipped, is
                // visible from imports, and allows nested search; otherwise the scan continues
                // with the next using.
                if (element != null && !(element is INamespaceElement && skipNamespaces) && SourceTreeResolver.IsVisibleFromImports(this, element) && SourceTreeResolver.SupportsNestedSearch(element))
                {
                    // Elements found in assemblies may be partially loaded, so completion runs
                    // before returning.
                    CompleteElementIfNeeded(element);
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// String variant of the outward walk: no using declarations are consulted, only
        /// "level.name" at each parent level.
        /// </summary>
        private IElement FindInParentNamespaceInternal(string namespaceFullName, string name, bool isCaseSensitive)
        {
            if (namespaceFullName == null || namespaceFullName.Length == 0)
                return null;
            for (string current = namespaceFullName; current.Length > 0; current = GetParentName(current))
            {
                IElement element = FindElementInsideNamespaceInternal(current, name, isCaseSensitive);
                if (element != null)
                    return element;
            }
            return null;
        }

        private IElement FindInDefaultNamespaceInternal(string name)
        {
            return FindInDefaultNamespaceInternal(name, IsCaseSensitiveLanguage);
        }

        /// <summary>
        /// The default namespace may be null, which skips the assembly search, or empty (always for
        /// web sites), in which case the bare name is searched in symbols and assemblies.
        /// </summary>
        private IElement FindInDefaultNamespaceInternal(string name, bool isCaseSensitive)
        {
            if (name == null || name.Length == 0)
                return null;
            return FindElementInsideNamespaceInternal(DefaultNamespace, name, isCaseSensitive);
        }

        /// <summary>
        /// Attaches an already open editor document to the matching disk file; nothing happens
        /// unless the item is a physical file with at least one file name and document services
        /// return a document.
        /// </summary>
        private void OpenProjectItemFile(EnvDTE.ProjectItem projectItem)
        {
            if (projectItem == null)
                return;
            if (!EnvDTEUtils.IsPhysicalFile(projectItem))
                return;
            if (projectItem.FileCount > 0)
            {
                // EnvDTE file-name indexes are 1-based, so index 1 is the item's primary file.
                string fileName = projectItem.get_FileNames(1);
                if (!ParserServices.HasDocumentServices)
                    return;
                IDocumentServices documentServices = ParserServices.DocumentServices;
                IDocument document = documentServices.GetIDocumentImplementor(fileName);
                if (document == null)
                    return;
                SourceFile sourceFile = OpenDiskFile(document.FullName);
                if (sourceFile == null)
                    return;
                ((VisualStudioDocument)sourceFile).SetDocument(document);
            }
        }

        private ProjectElement GetReferencedProject(AssemblyReference reference)
        {
            if (reference == null)
                return null;
            // Resolution of a project reference goes through the owning solution; a null solution
            // is passed on as is.
            return reference.GetSourceProject(Solution as SolutionElement);
        }

        /// <summary>
        /// Matches only project references whose Name equals the given name exactly; a reference
        /// whose project cannot be resolved is skipped and the search goes on.
        /// </summary>
        internal ProjectElement GetReferencedProject(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            NodeList references = AssemblyReferences;
            if (references == null || references.Count == 0)
                return null;
            for (int i = 0; i < references.Count; i++)
            {
                AssemblyReference reference = (AssemblyReference)references[i];
                if (reference.IsProjectReference && reference.Name == name)
                {
                    ProjectElement referencedProject = GetReferencedProject(reference);
                    if (referencedProject != null)
                        return referencedProject;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches each resolvable project reference's symbols and keeps hits visible from this
        /// project's imports; breakOnFirstFound stops after the first visible hit. Returns null for
        /// an empty name or no references.
        /// </summary>
        private IElementCollection FindInReferencedProjects(string fullName, bool caseSensitive, bool breakOnFirstFound)
        {
            if (string.IsNullOrEmpty(fullName))
                return null;
            NodeList references = AssemblyReferences;
            if (references == null || references.Count == 0)
                return null;
            IElementCollection result = new IElementCollection();
            for (int i = 0; i < references.Count; i++)
            {
                AssemblyReference reference = (AssemblyReference)references[i];
                if (reference.IsProjectReference)
                {
                    ProjectElement referencedProject = GetReferencedProject(reference);
                    if (referencedProject != null)
                    {
                        IElement element = referencedProject.FindElementByFullNameInsideProjectSymbols(fullName, caseSensitive);
                        if (element != null && SourceTreeResolver.IsVisibleFromImports(this, element))
                        {
                            result.Add(element);
                            if (breakOnFirstFound)
                                break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a new manager with the source's language service; each source file is replaced by
        /// its clone within this project when one exists, otherwise it is re-added by name.
        /// </summary>
        private SourceFileManager CloneDiskFileManager(ProjectElement source)
        {
            if (source == null || source.DiskFilesManager == null)
                return null;
            SourceFileManager manager = new SourceFileManager(source.DiskFilesManager.LanguageService);
            for (int i = 0; i < source.DiskFilesManager.DiskFiles.Count; i++)
            {
                SourceFile sourceFile = source.AllFiles[i] as SourceFile;
                if (sourceFile != null)
                {
                    SourceFile clone = SourceModelUtils.GetCloneFromNodes(this, source, sourceFile) as SourceFile;
                    if (clone != null)
                        manager.AddDiskFile(clone);
                    else
                        manager.AddDiskFile(sourceFile.Name);
                }
            }
            return manager;
        }

        /// <summary>
        /// Returns the outer extension of a XAML code-behind path, or empty. Example:
        /// "Page.xaml.cs" gives ".cs" when a parser handles ".cs"; "Page.cs" gives "" because the
        /// inner extension is not ".xaml".
        /// </summary>
        private string GetXamlGeneratedFileExt(string filePath)
        {
            if (filePath == null || filePath.Length == 0)
                return string.Empty;
            string extension = Path.GetExtension(filePath);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
            ILanguageService languageService = ParserServices.LanguageService;
            ParserBase parser = languageService.GetParserFromFileExt(extension);
            if (parser == null)
                return string.Empty;
            string innerExtension = Path.GetExtension(fileNameWithoutExtension);
            if (string.Compare(innerExtension, ".xaml", true) == 0)
                return extension;
            return string.Empty;
        }

        /// <summary>
        /// Removes one leading separator of either kind: "\Views" becomes "Views".
        /// </summary>
        private string RemoveFirstDirectorySeparator(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;
            if (path.StartsWith(Path.DirectorySeparatorChar.ToString()) || path.StartsWith(Path.AltDirectorySeparatorChar.ToString()))
                return path.Substring(1);
            return path;
        }

        /// <summary>
        /// Returns the file's directory relative to the project directory, lower-cased because both
        /// sides are lowered before the prefix test. Example: project "C:\P\P.csproj", file
        /// "C:\P\Views\Page.xaml.cs" gives "views". A file outside the project gives "".
        /// </summary>
        private string GetRelativeProjectDir(string filePath)
        {
            string projectFullName = FullName;
            if (projectFullName == null || projectFullName.Length == 0)
                return string.Empty;
            string projectDir = Path.GetDirectoryName(projectFullName);
            string fileDir = Path.GetDirectoryName(filePath);
            if (string.IsNullOrEmpty(projectDir))
                return string.Empty;
            if (string.IsNullOrEmpty(fileDir))
                return string.Empty;
            projectDir = projectDir.ToLower();
            fileDir = fileDir.ToLower();
            if (fileDir.StartsWith(projectDir))
            {
                string relativeDir = fileDir.Substring(projectDir.Length);
                return RemoveFirstDirectorySeparator(relativeDir);
            }
            return string.Empty;
        }

        /// <summary>
        /// Maps a code-behind to its generated file under obj. Example: project "C:\P\P.csproj",
        /// configuration "Debug", file "C:\P\Views\Page.xaml.cs", suffix "g" gives
        /// "C:\P\obj\Debug\views\Page.g.cs". Empty when any piece is missing.
        /// </summary>
        private string GetXamlGeneratedFilePath(string filePath, string suffix)
        {
            string extension = GetXamlGeneratedFileExt(filePath);
            if (extension == null || extension.Length == 0)
                return string.Empty;
            string outputDir = GetObjOutputDirectory();
            if (outputDir == null || outputDir.Length == 0)
                return string.Empty;
            // Two extension strips turn "Page.xaml.cs" into "Page".
            string baseName = Path.GetFileNameWithoutExtension(filePath);
            baseName = Path.GetFileNameWithoutExtension(baseName);
            string relativeDir = GetRelativeProjectDir(filePath);
            if (!string.IsNullOrEmpty(relativeDir))
                outputDir = Path.Combine(outputDir, relativeDir);
            string generatedPath = Path.Combine(outputDir, baseName);
            generatedPath = Path.ChangeExtension(generatedPath, suffix);
            return generatedPath + extension;
        }

        /// <summary>
        /// "obj\" plus the active configuration name under the project directory, with a hard-coded
        /// backslash; empty when the project path or configuration name is missing.
        /// </summary>
        private string GetObjOutputDirectory()
        {
            string projectFullName = FullName;
            if (projectFullName == null || projectFullName.Length == 0)
                return string.Empty;
            string projectDir = Path.GetDirectoryName(projectFullName);
            ISourceModelService sourceModelService = ParserServices.SourceModelService;
            string configurationName = sourceModelService.GetProjectConfigurationName(this);
            if (configurationName == null || configurationName.Length == 0)
                return string.Empty;
            return Path.Combine(projectDir, "obj\\" + configurationName);
        }

        /// <summary>
        /// Registers the generated companion of a code-behind file and marks it generated; failures
        /// are logged and never reach the caller.
        /// </summary>
        private void AddXamlAutoGeneratedFile(string filePath, string suffix)
        {
            if (filePath == null || filePath.Length == 0)
                return;
            try
            {
                string generatedPath = GetXamlGeneratedFilePath(filePath, suffix);
                if (generatedPath == null || generatedPath.Length == 0)
                    return;
                // addXaml is false so the generated file does not trigger another companion lookup
                // of its own.
                SourceFile generatedFile = AddDiskFile(generatedPath, false);
                if (generatedFile != null)
                    generatedFile.IsGenerated = true;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Mirror of AddXamlAutoGeneratedFile for removal; removeXaml is false to stop the chain at
        /// one level.
        /// </summary>
        private void RemoveXamlAutoGeneratedFile(string filePath, string suffix)
        {
            if (filePath == null || filePath.Length == 0)
                return;
            try
            {
                string generatedPath = GetXamlGeneratedFilePath(filePath, suffix);
                if (generatedPath == null || generatedPath.Length == 0)
                    return;
                RemoveDiskFile(generatedPath, false);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Both the old and new generated paths must be computable; otherwise nothing is renamed.
        /// </summary>
        private void RenameXamlAutoGeneratedFile(string oldPath, string newPath, string suffix)
        {
            if (oldPath == null || oldPath.Length == 0)
                return;
            if (newPath == null || newPath.Length == 0)
                return;
            try
            {
                string oldGeneratedPath = GetXamlGeneratedFilePath(oldPath, suffix);
                if (oldGeneratedPath == null || oldGeneratedPath.Length == 0)
                    return;
                string newGeneratedPath = GetXamlGeneratedFilePath(newPath, suffix);
                if (newGeneratedPath == null || newGeneratedPath.Length == 0)
                    return;
                RenameDiskFile(oldGeneratedPath, newGeneratedPath, false);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Syncs symbols, then applies the predicate to every file-to-reference-table pair in
        /// FileTables. Entries of other types are skipped, and an exception during enumeration is
        /// logged while the results gathered so far are returned.
        /// </summary>
        private NodeList FilterDiskFiles(DiskFileFilterPredicate predicate)
        {
            SyncProjectSymbols();
            NodeList result = new NodeList();
            IDictionaryEnumerator enumerator = FileTables.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    SourceFile sourceFile = enumerator.Key as SourceFile;
                    FileReferencesCache table = enumerator.Value as FileReferencesCache;
                    if (sourceFile != null && table != null)
                    {
                        FilteredSourceFile filtered = predicate(sourceFile, table);
                        if (filtered != null)
                            result.Add(filtered);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.SendException("Exception in FilterDiskFiles", ex);
            }
            return result;
        }

        /// <summary>
        /// The handler is copied to a local before the null check so an unsubscribe between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnSourceFileRemoved(SourceFile sourceFile)
        {
            EventHandler<SourceFileRemovedEventArgs> handler = SourceFileRemoved;
            if (handler != null)
                handler(this, new SourceFileRemovedEventArgs(sourceFile));
        }

        protected virtual void OnSourceFileRenamed(SourceFile fileNode, string oldPath, string newPath)
        {
            EventHandler<SourceFileRenamedEventArgs> handler = SourceFileRenamed;
            if (handler != null)
                handler(this, new SourceFileRenamedEventArgs(fileNode, oldPath, newPath));
        }

        /// <summary>
        /// Asks the source model service to reload this project's preprocessor defines.
        /// </summary>
        protected virtual void UpdateDefines()
        {
            if (!ParserServices.HasLanguageService)
                return;
            ISourceModelService sourceModelService = ParserServices.SourceModelService;
            sourceModelService.ReloadProjectDefines(this);
        }

        /// <summary>
        /// Reloads project options through the language service, then refreshes the cached
        /// namespace and assembly-name values, which may trigger a reparse if the root namespace
        /// changed.
        /// </summary>
        protected virtual void UpdateOptions()
        {
            if (!ParserServices.HasLanguageService)
                return;
            ILanguageService languageService = ParserServices.LanguageService;
            languageService.ReloadProjectOptions(this);
            UpdateCachedPropertiesValues();
        }

        /// <summary>
        /// Reparses all files when the root namespace property changed. A change from or to null is
        /// ignored, so the first assignment never triggers a reparse.
        /// </summary>
        private void UpdateRootNamespaceIfNecessary()
        {
            if (!SupportsRootNamespace)
                return;
            string oldRootNamespace = _RootNamespace;
            string newRootNamespace = GetRootNamespaceValue();
            if (oldRootNamespace == null || newRootNamespace == null)
                return;
            if (oldRootNamespace != newRootNamespace)
            {
                List<SourceFile> filesToReparse = new List<SourceFile>();
                // The new value is stored before reparsing so parsed files see it; it is stored
                // even if no language service is available to run the reparse.
                _RootNamespace = newRootNamespace;
                if (!ParserServices.HasLanguageService)
                    return;
                ISourceModelService sourceModelService = ParserServices.SourceModelService;
                NodeList allFiles = AllFiles;
                if (allFiles == null)
                    return;
                for (int i = 0; i < allFiles.Count; i++)
                {
                    SourceFile sourceFile = allFiles[i] as SourceFile;
                    if (sourceFile != null)
                    {
                        SourceFile diskFile = FindDiskFile(((PathElement)sourceFile).FilePath);
                        if (diskFile != null)
                            filesToReparse.Add(diskFile);
                    }
                }
                // Old symbols carry the old prefix, so the table is cleared before the reparse
                // refills it.
                ProjectSourceModelCache sourceModel = SourceModel;
                if (sourceModel != null)
                    sourceModel.ClearProjectSymbols();
                sourceModelService.ReparseFiles(filesToReparse);
            }
        }

        private string GetRootNamespaceValue()
        {
            return GetPropertyValue(STR_RootNamespace);
        }

        /// <summary>
        /// Clears the cached values and then reads DefaultNamespace and AssemblyName to repopulate
        /// them from EnvDTE at once; the locals are discarded.
        /// </summary>
        protected virtual void UpdateCachedPropertiesValues()
        {
            _DefaultNamespace = null;
            _AssemblyName = null;
            _AssemblyNameLoaded = false;
            string value = DefaultNamespace;
            value = AssemblyName;
            UpdateRootNamespaceIfNecessary();
        }

        /// <summary>
        /// Copies identity, namespaces, language and case settings, clones the imported-namespace
        /// collections and the disk-file manager, and copies the defines. The source model cache is
        /// not copied, so the clone builds its own on first SourceModel access.
        /// </summary>
        protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is ProjectElement))
                return;
            ProjectElement sourceProject = (ProjectElement)source;
            _Kind = sourceProject._Kind;
            _ProjectTypeGuids = sourceProject._ProjectTypeGuids;
            _FullName = sourceProject._FullName;
            _RootNamespace = sourceProject._RootNamespace;
            _DefaultNamespace = sourceProject._DefaultNamespace;
            _AssemblyName = sourceProject._AssemblyName;
            _AssemblyNameLoaded = sourceProject._AssemblyNameLoaded;
            _Language = sourceProject._Language;
            _IsClosed = sourceProject._IsClosed;
            _IsCaseSensitiveLanguage = sourceProject._IsCaseSensitiveLanguage;
            _IsCaseSensitiveLanguageSet = sourceProject._IsCaseSensitiveLanguageSet;
            _ImportedNamespaces = StringUtils.CloneStringCollection(sourceProject._ImportedNamespaces);
            _ImportedConfigNamespaces = StringUtils.CloneStringCollection(sourceProject._ImportedConfigNamespaces);
            _DiskFilesManager = CloneDiskFileManager(sourceProject);
            if (sourceProject._ValueDefines != null)
                SetClonedDefines(sourceProject._ValueDefines);
        }

        /// <summary>
        /// Returns the dictionary keys as an array in dictionary enumeration order; null for a null
        /// or empty dictionary.
        /// </summary>
        private string[] GetDefines(Dictionary<string, object> defines)
        {
            if (defines == null)
                return null;
            int count = defines.Count;
            if (count == 0)
                return null;
            string[] result = new string[count];
            defines.Keys.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Starts from a fresh dictionary, which also clears the cached key array, then copies
        /// every pair; keys are unique because they come from a dictionary.
        /// </summary>
        private void SetClonedDefines(Dictionary<string, object> defines)
        {
            if (defines == null)
                return;
            _ValueDefines = GetValueDefines();
            ICollection<string> keys = defines.Keys;
            foreach (string key in keys)
            {
                object value = defines[key];
                _ValueDefines.Add(key, value);
            }
        }

        /// <summary>
        /// An ancestor-qualified search comes first; if the ancestor name is empty or nothing
        /// matches, the search falls back to the plain style name.
        /// </summary>
        private IElementCollection FindCssStyles(ISourceFile file, string styleName, string ancestorName, CssStyleFindingMode mode)
        {
            if (file == null || string.IsNullOrEmpty(styleName))
                return null;
            SyncProjectSymbols();
            CssStyleCollection styles = SourceModel.CssStyles;
            if (styles == null)
                return null;
            if (!string.IsNullOrEmpty(ancestorName))
            {
                IElementCollection found = styles.FindStyles(file, styleName, ancestorName, mode);
                if (found != null && found.Count != 0)
                    return found;
            }
            return styles.FindStyles(file, styleName, mode);
        }

        protected virtual void OnClose()
        {
        }

        /// <summary>
        /// Picks a parser by the project language, or by the file extension when no language is
        /// set. Without one, the document's parser is used. When the chosen parser does not accept
        /// the document's extension and the document has a parser, the document's parser wins.
        /// </summary>
        protected virtual ParserBase GetAppropriateParser(ParserContext context)
        {
            if (context == null)
                return null;
            if (!ParserServices.HasLanguageService)
                return null;
            ILanguageService languageService = ParserServices.LanguageService;
            ParserBase parser = null;
            string language = Language;
            if (language != null && language.Length > 0)
            {
                parser = languageService.GetParserFromLanguageID(language);
            }
            else
            {
                SourceFile sourceFile = context.SourceFile;
                if (sourceFile != null)
                {
                    string extension = Path.GetExtension(sourceFile.Name);
                    parser = languageService.GetParserFromFileExt(extension);
                }
            }
            if (parser == null)
            {
                if (context.Document != null)
                    return context.Document.Parser;
                return null;
            }
            if (context.Document == null || context.Document.Parser == null)
                return parser;
            string documentName = context.Document.FullName;
            if (documentName == null || documentName.Length == 0)
                return parser;
            if (parser.SupportsFileExtension(Path.GetExtension(documentName)))
                return parser;
            return context.Document.Parser;
        }

        /// <summary>
        /// Only the parser for the project's Language is consulted; a project without a language
        /// reports false for every extension.
        /// </summary>
        public bool SupportFileExtension(string ext)
        {
            if (ext == null || ext == string.Empty)
                return false;
            if (!ParserServices.HasLanguageService)
                return false;
            ILanguageService languageService = ParserServices.LanguageService;
            ParserBase parser = null;
            string language = Language;
            if (language != null && language.Length > 0)
                parser = languageService.GetParserFromLanguageID(language);
            if (parser != null && parser.SupportsFileExtension(ext))
                return true;
            return false;
        }

        /// <summary>
        /// Creation goes through the language service; null when no service is registered.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ProjectElement LoadProject(EnvDTE.Project project)
        {
            if (project == null)
                return null;
            if (!ParserServices.HasLanguageService)
                return null;
            ILanguageService languageService = ParserServices.LanguageService;
            return languageService.LoadProject(project);
        }

        /// <summary>
        /// Records the full-path property, loads every project item recursively, then starts the
        /// file watcher after the initial load.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void LoadDiskFiles(EnvDTE.Project project)
        {
            if (project == null)
                return;
            _FullPathPropertyValue = EnvDTEUtils.GetFullPathProperty(project.Properties);
            EnvDTE.ProjectItems items = GetProjectItems(project);
            LoadDiskFiles(items);
            DiskFilesWatcher.Start();
        }

        /// <summary>
        /// Wraps the EnvDTE reference and adds it through the common AddReference path.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AssemblyReference AddReference(VSLangProj.Reference assembly)
        {
            if (assembly == null)
                return null;
            AssemblyReference reference = new AssemblyReference(assembly);
            return AddReference(reference);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public AssemblyReference AddReferenceByName(string assemblyName)
        {
            return AddReferenceByName(assemblyName, (string)null);
        }

        /// <summary>
        /// Resolves a by-name reference to a file path, using the Silverlight lookup when the
        /// project type GUID says so. An unresolved name returns null and nothing is added; aliases
        /// are applied only when non-null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AssemblyReference AddReferenceByName(string assemblyName, string aliases)
        {
            if (string.IsNullOrEmpty(assemblyName))
                return null;
            string assemblyPath = string.Empty;
            if (IsSilverlightProject)
                assemblyPath = FrameworkHelper.GetSilverlightAssemblyPath(assemblyName);
            else
                assemblyPath = FrameworkHelper.GetAssemblyPath(assemblyName);
            if (string.IsNullOrEmpty(assemblyPath))
                return null;
            AssemblyReference reference = new AssemblyReference(assemblyPath);
            if (aliases != null)
                reference.SetAliasesString(aliases);
            return AddReference(reference);
        }

        /// <summary>
        /// Registers the reference with the source model, which returns the reference instance to
        /// keep, and appends it to the detail nodes unless that exact instance is already there.
        /// Returns null when no cache exists or the cache rejects it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AssemblyReference AddReference(AssemblyReference assembly)
        {
            if (assembly == null)
                return null;
            // Makes sure the detail node list exists before the cache sees the reference.
            base.PrepareDetailNodeList();
            if (SourceModel == null)
                return null;
            AssemblyReference added = SourceModel.AddAssemblyReference(assembly);
            if (added == null)
                return null;
            // ContainsReference compares by object identity, so a duplicate is caught only when
            // the cache hands back the instance already stored.
            if (ContainsReference(added))
                return added;
            base.PrepareDetailNodeList();
            DetailNodes.Add(added);
            return added;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddImportedNamespace(string nameSpace)
        {
            _ImportedNamespaces.Add(nameSpace);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddImportedConfigNamespace(string nameSpace)
        {
            _ImportedConfigNamespaces.Add(nameSpace);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddProjectItem(EnvDTE.ProjectItem projectItem)
        {
            AddProjectItem((NodeList)null, projectItem);
        }

        /// <summary>
        /// Adds a disk file by path and records it in the optional collector; any exception is
        /// logged and the item skipped.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddProjectItem(NodeList collector, string path)
        {
            if (path == null || path.Length == 0)
                return;
            try
            {
                SourceFile sourceFile = AddDiskFile(path);
                if (collector != null && sourceFile != null)
                    collector.Add(sourceFile);
            }
            catch (Exception ex)
            {
                if (path == null)
                    path = "??";
                Log.SendException(string.Format("Skipping project item: {0} due to exception.", path), ex);
            }
        }

        /// <summary>
        /// Dumps the item's EnvDTE properties to the log; a null item is ignored.
        /// </summary>
        private void LogProjectItemProperties(EnvDTE.ProjectItem item)
        {
            if (item == null)
                return;
            EnvDTEUtils.LogProperties(item.Properties);
        }

        /// <summary>
        /// Adds the item's primary file, sets its build action and link flag at once, and defers
        /// the custom-tool-output and DependentUpon properties to a posted callback, then attaches
        /// an already open editor document.
        /// </summary>
        private void AddDiskFileForProjectItem(NodeList collector, EnvDTE.ProjectItem projectItem)
        {
            if (projectItem == null)
                return;
            string fileName = projectItem.get_FileNames(1);
            SourceFile file = AddDiskFile(fileName);
            if (collector != null && file != null)
                collector.Add(file);
            if (file != null)
            {
                file.LoadBuildAction = EnvDTEUtils.GetBuildAction(projectItem);
                file.IsLink = EnvDTEUtils.GetIsLinkProperty(projectItem);
                // Without a current context, a default SynchronizationContext posts the callback
                // to the thread pool, so the two deferred properties may still be unset when this
                // method returns.
                SynchronizationContext context = SynchronizationContext.Current;
                if (context == null)
                    context = new SynchronizationContext();
                context.Post(state =>
                {
                    file.IsCustomToolOutput = EnvDTEUtils.GetIsCustomToolOutputProperty(projectItem);
                    file.DependentUponItemName = EnvDTEUtils.GetDependentUpon(projectItem);
                }, null);
            }
            OpenProjectItemFile(projectItem);
        }

        /// <summary>
        /// Builds a predicate matching any alias of a reference; case is ignored when the project
        /// language is not case-sensitive, read each time the predicate runs.
        /// </summary>
        private Predicate<AssemblyReference> GetAssemblyByAliasFindingPredicate(string alias)
        {
            Predicate<AssemblyReference> predicate = assemblyRef =>
            {
                if (assemblyRef == null || assemblyRef.Aliases == null)
                    return false;
                bool ignoreCase = !IsCaseSensitiveLanguage;
                List<string> aliases = new List<string>(assemblyRef.Aliases);
                foreach (string assemblyAlias in aliases)
                {
                    if (string.Compare(assemblyAlias, alias, ignoreCase) == 0)
                        return true;
                }
                return false;
            };
            return predicate;
        }

        /// <summary>
        /// Items fall into three cases: a physical file (its file plus any nested items, such as
        /// dependent files), a miscellaneous item with exactly one file (just that file), or
        /// anything else, whose children are walked recursively.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddProjectItem(NodeList collector, EnvDTE.ProjectItem projectItem)
        {
            if (projectItem == null)
            {
                Log.SendErrorWithStackTrace("Cannot add ProjectItem because \"projectItem\" is null.");
                return;
            }
            string itemName = null;
            if (EnvDTEUtils.IsPhysicalFile(projectItem))
            {
                try
                {
                    itemName = projectItem.Name;
                    if (projectItem.FileCount > 0)
                    {
                        AddDiskFileForProjectItem(collector, projectItem);
                        EnvDTE.ProjectItems items = GetProjectItems(projectItem);
                        // Nested items under a file, such as generated or dependent files, are
                        // loaded into the same collector.
                        LoadDiskFiles(collector, items);
                    }
                }
                catch (Exception ex)
                {
                    if (itemName == null)
                        itemName = "??";
                    Log.SendException(string.Format("Skipping project item: {0} due to exception.", itemName), ex);
                }
            }
            else if (EnvDTEUtils.IsMiscItem(projectItem) && projectItem.FileCount == 1)
            {
                try
                {
                    itemName = projectItem.Name;
                    if (projectItem.FileCount > 0)
                        AddDiskFileForProjectItem(collector, projectItem);
                }
                catch (Exception ex)
                {
                    if (itemName == null)
                        itemName = "??";
                    Log.SendException(string.Format("Skipping project item: {0} due to exception.", itemName), ex);
                }
            }
            else
            {
                // Folders and other non-file items contribute only through their children.
                LoadDiskFiles(collector, projectItem);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddSourceFile(SourceFile file)
        {
            AddVisualStudioDocument(file);
        }

        /// <summary>
        /// Links the document to this project and appends it to InnerNodes, which is the list
        /// GetOpenFiles and FindSourceFile read.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddVisualStudioDocument(VisualStudioDocument document)
        {
            if (document == null)
                return;
            document.AssignProject((IProjectElement)this);
            base.PrepareNodeList();
            InnerNodes.Add(document);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SourceFile AddDiskFile(string path)
        {
            return AddDiskFile(path, true);
        }

        /// <summary>
        /// Clears resolving caches before the manager registers the file, links the file to this
        /// project, and by default also registers its XAML-generated companion with suffix "g".
        /// Returns null when the manager rejects the path.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual SourceFile AddDiskFile(string path, bool addXaml)
        {
            OnFarCacheChanged();
            SourceFile sourceFile = DiskFilesManager.AddDiskFile(path);
            if (sourceFile == null)
                return null;
            ((VisualStudioDocument)sourceFile).AssignProject((IProjectElement)this);
            if (addXaml)
                AddXamlAutoGeneratedFile(path, "g");
            return sourceFile;
        }

        /// <summary>
        /// Matches by object identity only; an equal but distinct reference is not found.
        /// </summary>
        public AssemblyReference FindAssembly(AssemblyReference reference)
        {
            Predicate<AssemblyReference> predicate = assemblyRef => assemblyRef != null && (object)assemblyRef == (object)reference;
            return FindAssembly(predicate);
        }

        /// <summary>
        /// Matches through AssemblyReference.IsEqual against the EnvDTE reference.
        /// </summary>
        public AssemblyReference FindAssembly(VSLangProj.Reference reference)
        {
            Predicate<AssemblyReference> predicate = assemblyRef => assemblyRef != null && assemblyRef.IsEqual(reference);
            return FindAssembly(predicate);
        }

        public AssemblyReference FindAssembly(string name)
        {
            return FindAssembly(name, (string)null, (string)null, false);
        }

        /// <summary>
        /// The name must match; token and version are compared only when non-null, and ignoreCase
        /// applies to all three. FindAssembly(name) passes nulls and false, so it is an exact name
        /// match.
        /// </summary>
        public AssemblyReference FindAssembly(string name, string publicKeyToken, string version, bool ignoreCase)
        {
            Predicate<AssemblyReference> predicate = assemblyRef =>
            {
                if (assemblyRef == null)
                    return false;
                if (string.Compare(assemblyRef.Name, name, ignoreCase) != 0)
                    return false;
                if (publicKeyToken != null && string.Compare(assemblyRef.PublicKeyToken, publicKeyToken, ignoreCase) != 0)
                    return false;
                if (version != null && string.Compare(assemblyRef.Version, version, ignoreCase) != 0)
                    return false;
                return true;
            };
            return FindAssembly(predicate);
        }

        public IAssemblyReference FindAssemblyByAlias(string alias)
        {
            return FindAssembly(GetAssemblyByAliasFindingPredicate(alias));
        }

        public IElementCollection FindAllAssembliesByAlias(string alias)
        {
            return FindAllAssemblies(GetAssemblyByAliasFindingPredicate(alias));
        }

        /// <summary>
        /// Reads DetailNodes directly, so the lazy web and CPS loading in AssemblyReferences is not
        /// triggered; every detail node is cast to AssemblyReference.
        /// </summary>
        public AssemblyReference FindAssembly(Predicate<AssemblyReference> predicate)
        {
            NodeList detailNodes = DetailNodes;
            if (detailNodes == null || detailNodes.Count == 0)
                return null;
            for (int count = detailNodes.Count, i = 0; i < count; i++)
            {
                AssemblyReference reference = (AssemblyReference)detailNodes[i];
                if (predicate(reference))
                    return reference;
            }
            return null;
        }

        /// <summary>
        /// Unlike FindAssembly it skips non-reference nodes; returns null, not an empty collection,
        /// when there are no detail nodes.
        /// </summary>
        public IElementCollection FindAllAssemblies(Predicate<AssemblyReference> predicate)
        {
            NodeList detailNodes = DetailNodes;
            if (detailNodes == null || detailNodes.Count == 0)
                return null;
            IElementCollection result = new IElementCollection();
            foreach (LanguageElement element in detailNodes)
            {
                AssemblyReference reference = element as AssemblyReference;
                if (reference != null && predicate(reference))
                    result.Add((IElement)reference);
            }
            return result;
        }

        /// <summary>
        /// Lookups go to the disk-file manager, which holds every project file whether open or not.
        /// </summary>
        public SourceFile FindDiskFile(string path)
        {
            return DiskFilesManager.FindDiskFile(path);
        }

        public SourceFile FindDiskFile(SourceFile file)
        {
            return DiskFilesManager.FindDiskFile(file);
        }

        /// <summary>
        /// Searches only open files, comparing names without regard to case.
        /// </summary>
        public SourceFile FindSourceFile(string fullName)
        {
            if (fullName == null || fullName.Length == 0)
                return null;
            for (int i = 0; i < base.NodeCount; i++)
            {
                if (Nodes[i] is SourceFile)
                {
                    SourceFile sourceFile = (SourceFile)Nodes[i];
                    if (string.Compare(sourceFile.Name, fullName, true) == 0)
                        return sourceFile;
                }
            }
            return null;
        }

        public IElement FindByFullNameInsideAssemblies(string fullName)
        {
            return FindByFullNameInsideAssemblies(fullName, false, true);
        }

        /// <summary>
        /// Returns the first hit, and referenced projects come before assemblies in the combined
        /// list.
        /// </summary>
        public IElement FindByFullNameInsideAssemblies(string fullName, bool cache, bool caseSensitive)
        {
            IElementCollection elements = FindElementsByFullNameInsideAssemblies(fullName, cache, caseSensitive, true);
            if (elements == null || elements.Count == 0)
                return null;
            return elements[0];
        }

        public IElementCollection FindElementsByFullNameInsideAssemblies(string fullName, bool cache, bool caseSensitive)
        {
            return FindElementsByFullNameInsideAssemblies(fullName, cache, caseSensitive, false);
        }

        /// <summary>
        /// The referenced-project search stops at its first visible hit when asked, but the
        /// assembly search still runs afterwards with the same flag and its results are appended.
        /// </summary>
        private IElementCollection FindElementsByFullNameInsideAssemblies(string fullName, bool cache, bool caseSensitive, bool breakOnFirstFound)
        {
            IElementCollection result = new IElementCollection();
            IElementCollection found = FindInReferencedProjects(fullName, caseSensitive, breakOnFirstFound);
            if (found != null)
                result.AddRange((IEnumerable<IElement>)found);
            if (SourceModel != null)
            {
                found = SourceModel.FindElementsByFullName(fullName, cache, caseSensitive, breakOnFirstFound);
                if (found != null)
                    result.AddRange((IEnumerable<IElement>)found);
            }
            return result;
        }

        /// <summary>
        /// Defaults: no assembly search, no caching, case-sensitive.
        /// </summary>
        public IElement FindElementByFullName(string fullName)
        {
            return FindElementByFullName(fullName, false, false);
        }

        /// <summary>
        /// Project symbols only, with the caller's case sensitivity.
        /// </summary>
        public IElement FindElementByFullName(string fullName, bool caseSensitive)
        {
            return FindElementByFullName(fullName, false, false, caseSensitive);
        }

        /// <summary>
        /// Case-sensitive by default.
        /// </summary>
        public IElement FindElementByFullName(string fullName, bool searchInAssemblies, bool cache)
        {
            return FindElementByFullName(fullName, searchInAssemblies, cache, true);
        }

        /// <summary>
        /// Project symbols first; assemblies and referenced projects only when searchInAssemblies
        /// is true.
        /// </summary>
        public IElement FindElementByFullName(string fullName, bool searchInAssemblies, bool cache, bool caseSensitive)
        {
            IElement element = FindTypeOrNamespaceByFullNameInternal(fullName, caseSensitive);
            if (element != null)
                return element;
            if (searchInAssemblies)
            {
                element = FindByFullNameInsideAssemblies(fullName, cache, caseSensitive);
                if (element != null)
                    return element;
            }
            return null;
        }

        public IElement FindElementInsideNamespace(string namespaceFullName, string name)
        {
            return FindElementInsideNamespaceInternal(namespaceFullName, name, IsCaseSensitiveLanguage);
        }

        public IElement FindElementInsideNamespace(string namespaceFullName, string name, bool isCaseSensitive)
        {
            return FindElementInsideNamespaceInternal(namespaceFullName, name, isCaseSensitive);
        }

        public IElement FindElementInsideParentNamespace(string namespaceFullName, string name)
        {
            return FindInParentNamespaceInternal(namespaceFullName, name, IsCaseSensitiveLanguage);
        }

        public IElement FindElementInsideParentNamespace(string namespaceFullName, string name, bool isCaseSensitive)
        {
            return FindInParentNamespaceInternal(namespaceFullName, name, isCaseSensitive);
        }

        public IElement FindElementInsideParentNamespace(IElement start, string name)
        {
            return FindInParentNamespaceInternal(start, name);
        }

        /// <summary>
        /// Base projects have no include files; language-specific subclasses may override.
        /// </summary>
        public virtual IElement FindElementInsideIncludes(string filePath, string name)
        {
            return null;
        }

        /// <summary>
        /// Uses a new default resolver for each call.
        /// </summary>
        public IElementCollection FindExtensionMethods(string nameSpace, string name, bool isCaseSensitive)
        {
            return FindExtensionMethods((ISourceTreeResolver)new SourceTreeResolver(), nameSpace, name, isCaseSensitive);
        }

        /// <summary>
        /// Methods declared in this project are added unfiltered; those from referenced projects
        /// and assemblies must also pass IsVisibleFromImports.
        /// </summary>
        public IElementCollection FindExtensionMethods(ISourceTreeResolver resolver, string nameSpace, string name, bool isCaseSensitive)
        {
            IElementCollection result = new IElementCollection();
            IElementCollection methods = FindExtensionMethodsInsideProject(resolver, nameSpace, name, isCaseSensitive);
            if (methods != null && methods.Count > 0)
                result.AddRange((IEnumerable<IElement>)methods);
            methods = FindExtensionMethodsInsideAssemblies(resolver, nameSpace, name, isCaseSensitive);
            if (methods != null && methods.Count > 0)
            {
                foreach (IElement method in (NodeList)methods)
                {
                    if (SourceTreeResolver.IsVisibleFromImports(this, method))
                        result.Add(method);
                }
            }
            return result;
        }

        /// <summary>
        /// Class-name lookup for CSS styles, with the ancestor-first fallback.
        /// </summary>
        public IElementCollection FindCssStylesByClassName(ISourceFile file, string styleName, string ancestorName)
        {
            return FindCssStyles(file, styleName, ancestorName, CssStyleFindingMode.ByClassName);
        }

        /// <summary>
        /// Id lookup for CSS styles, with the ancestor-first fallback.
        /// </summary>
        public IElementCollection FindCssStylesById(ISourceFile file, string id, string ancestorName)
        {
            return FindCssStyles(file, id, ancestorName, CssStyleFindingMode.ById);
        }

        /// <summary>
        /// The obsolete finders that follow only forward to their replacements with the same
        /// arguments.
        /// </summary>
        [Obsolete("Use FindElementByFullName instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IElement FindTypeOrNamespaceByFullName(string fullName, bool searchInAssemblies, bool cache, bool caseSensitive)
        {
            return FindElementByFullName(fullName, searchInAssemblies, cache, caseSensitive);
        }

        [Obsolete("Use FindElementByFullName instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IElement FindTypeOrNamespaceByFullName(string fullName)
        {
            return FindElementByFullName(fullName);
        }

        [Obsolete("Use FindElementByFullName instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IElement FindTypeOrNamespaceByFullName(string fullName, bool searchInAssemblies, bool cache)
        {
            return FindElementByFullName(fullName, searchInAssemblies, cache);
        }

        [Obsolete("Use FindElementInsideNamespace instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IElement FindInTheCurrentNamespace(string namespaceFullName, string name)
        {
            return FindElementInsideNamespace(namespaceFullName, name);
        }

        [Obsolete("Use FindElementInsideParentNamespace instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IElement FindInTheParentNamespace(string namespaceFullName, string name)
        {
            return FindElementInsideParentNamespace(namespaceFullName, name);
        }

        [Obsolete("Use FindElementInDefaultNamespace instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IElement FindInDefaultNamespace(string name)
        {
            return FindElementInsideDefaultNamespace(name);
        }

        public IElement FindElementInsideDefaultNamespace(string name)
        {
            return FindInDefaultNamespaceInternal(name);
        }

        public IElement FindElementInsideDefaultNamespace(string name, bool isCaseSensitive)
        {
            return FindInDefaultNamespaceInternal(name, isCaseSensitive);
        }

        /// <summary>
        /// Lists files whose reference table mentions the name, each paired with the lines where it
        /// occurs.
        /// </summary>
        public NodeList FilterDiskFiles(string name)
        {
            DiskFileFilterPredicate predicate = (key, table) =>
            {
                if (!table.Contains(name))
                    return null;
                int[] lines = table.GetLines(name);
                return new FilteredSourceFile(key, lines);
            };
            return FilterDiskFiles(predicate);
        }

        /// <summary>
        /// Same as the single-name filter, but the table test and line lookup use the whole name
        /// collection.
        /// </summary>
        public NodeList FilterDiskFiles(StringCollection names)
        {
            DiskFileFilterPredicate predicate = (key, table) =>
            {
                if (!table.Contains(names))
                    return null;
                int[] lines = table.GetLines(names);
                return new FilteredSourceFile(key, lines);
            };
            return FilterDiskFiles(predicate);
        }

        /// <summary>
        /// Single-file form of the filter: returns a one-element array, or null when the file has
        /// no reference table or the names do not occur in it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FilteredSourceFile[] FilterDiskFile(StringCollection names, SourceFile proxy)
        {
            SyncProjectSymbols();
            FilteredSourceFile[] result = new FilteredSourceFile[1];
            if (FileTables == null)
                return null;
            if (!FileTables.ContainsKey(proxy))
                return null;
            FileReferencesCache table = FileTables[proxy] as FileReferencesCache;
            if (table == null)
                return null;
            if (!table.Contains(names))
                return null;
            int[] lines = table.GetLines(names);
            result[0] = new FilteredSourceFile(proxy, lines);
            return result;
        }

        /// <summary>
        /// Base projects have no include files; overrides supply their namespaces.
        /// </summary>
        protected virtual string[] GetImportedNamespacesFromIncludeFiles(SourceFile file)
        {
            return new string[0];
        }

        public StringCollection GetFileImportedNamespaces(SourceFile file)
        {
            return GetFileImportedNamespaces(file, true);
        }

        /// <summary>
        /// Builds the namespaces visible in a file in this order: its using list, each entry
        /// followed by its global-namespace form when one exists; then project-level imports
        /// without duplicates; then config imports for aspx files; then include-file namespaces,
        /// appended without a duplicate check. A null file gives an empty collection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public StringCollection GetFileImportedNamespaces(SourceFile file, bool useFileUsingList)
        {
            StringCollection result = new StringCollection();
            if (file == null)
                return result;
            SortedList usingList = file.UsingList;
            // With useFileUsingList false, only the file-level usings from LiteModelUtils are used
            // instead of the file's full using list.
            if (!useFileUsingList)
                usingList = LiteModelUtils.GetFileLevelUsingList(file);
            if (usingList != null)
            {
                for (int i = 0; i < usingList.Count; i++)
                {
                    string usingName = usingList.GetByIndex(i) as string;
                    if (!string.IsNullOrEmpty(usingName))
                    {
                        result.Add(usingName);
                        string globalName = LiteModelUtils.GetGlobalNamespaceName(usingName, (ISourceFile)file);
                        if (!string.IsNullOrEmpty(globalName))
                            result.Add(globalName);
                    }
                }
            }
            StringCollection importedNamespaces = ImportedNamespaces;
            if (importedNamespaces != null)
            {
                foreach (string importedNamespace in importedNamespaces)
                {
                    if (!result.Contains(importedNamespace))
                        result.Add(importedNamespace);
                }
            }
            if (SourceModelUtils.IsAspxFile(file))
            {
                StringCollection configNamespaces = ImportedConfigNamespaces;
                if (configNamespaces != null)
                {
                    foreach (string configNamespace in configNamespaces)
                    {
                        if (!result.Contains(configNamespace))
                            result.Add(configNamespace);
                    }
                }
            }
            string[] includeNamespaces = GetImportedNamespacesFromIncludeFiles(file);
            if (includeNamespaces != null)
                result.AddRange(includeNamespaces);
            return result;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetKind(string newValue)
        {
            _Kind = newValue;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetProjectTypeGuids(string newValue)
        {
            _ProjectTypeGuids = newValue;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetLanguage(string newValue)
        {
            _Language = newValue;
        }

        /// <summary>
        /// Keeps FullName and the base FilePath in step, since path helpers throughout the class
        /// read FilePath.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetFullName(string fullName)
        {
            _FullName = fullName;
            base.SetFilePath(_FullName);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetIsWebSite(bool value)
        {
            _IsWebSite = value;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetIsCPSProject(bool value)
        {
            _IsCPSProject = value;
        }

        /// <summary>
        /// Changes only the display name; the file path stays as it was.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenameProject(string newName)
        {
            InternalName = newName;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenameProject(string newName, string newFullName)
        {
            InternalName = newName;
            SetFullName(newFullName);
        }

        /// <summary>
        /// After this the next SourceModel access builds a fresh cache, unless the project has been
        /// closed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ClearSourceModelCache()
        {
            if (_SourceModel != null)
            {
                _SourceModel.ClearCache();
                _SourceModel = null;
            }
        }

        /// <summary>
        /// The first SourceModel access inside the loop builds the new cache, which loads its
        /// default references before each existing detail reference is re-registered.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RebuildSourceModelCache()
        {
            ClearSourceModelCache();
            if (base.DetailNodeCount > 0)
            {
                for (int i = 0; i < base.DetailNodeCount; i++)
                {
                    AssemblyReference reference = DetailNodes[i] as AssemblyReference;
                    if (reference != null && SourceModel != null)
                        SourceModel.AddAssemblyReference(reference);
                }
            }
        }

        /// <summary>
        /// Removes the reference from the detail nodes and from the cache; a detail list equal to
        /// NodeList.Empty has not been created yet, so there is nothing to remove.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveReference(AssemblyReference assembly)
        {
            if (assembly == null)
                return;
            if (DetailNodes == NodeList.Empty)
                return;
            DetailNodes.Remove(assembly);
            if (SourceModel != null)
                SourceModel.RemoveAssemblyReference(assembly);
        }

        /// <summary>
        /// Looks the EnvDTE reference up through IsEqual and removes the match, if any.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveReference(VSLangProj.Reference assembly)
        {
            if (assembly == null)
                return;
            AssemblyReference reference = FindAssembly(assembly);
            if (reference != null)
                RemoveReference(reference);
        }

        /// <summary>
        /// Finds the existing reference by exact, case-sensitive name before replacing it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ChangeReference(VSLangProj.Reference changeReference)
        {
            if (changeReference == null)
                return;
            AssemblyReference reference = FindAssembly(changeReference.Name);
            if (reference != null)
                ChangeReference(reference, changeReference);
        }

        /// <summary>
        /// Replaces the old reference with one built from the EnvDTE reference; because the new one
        /// is added last, it moves to the end of the detail nodes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ChangeReference(AssemblyReference assemblyReference, VSLangProj.Reference changeReference)
        {
            if (assemblyReference == null || changeReference == null)
                return;
            AssemblyReference newReference = AssemblyReference.CreateFromReference(changeReference);
            RemoveReference(assemblyReference);
            AddReference(newReference);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveProjectItem(string path)
        {
            RemoveDiskFile(path);
        }

        /// <summary>
        /// A physical file is removed by its path; any other item has its children removed
        /// recursively.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveProjectItem(EnvDTE.ProjectItem projectItem)
        {
            if (EnvDTEUtils.IsPhysicalFile(projectItem))
            {
                string fileName = projectItem.get_FileNames(0);
                RemoveDiskFile(fileName);
                return;
            }
            RemoveDiskFiles(projectItem);
        }

        /// <summary>
        /// The old path is rebuilt from the new path's directory plus the old name, so only renames
        /// within the same folder are handled. Non-file items are ignored.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenameProjectItem(string oldName, EnvDTE.ProjectItem projectItem)
        {
            if (EnvDTEUtils.IsPhysicalFile(projectItem))
            {
                string newPath = projectItem.get_FileNames(0);
                string directory = Path.GetDirectoryName(newPath);
                string oldPath = Path.Combine(directory, oldName);
                RenameDiskFile(oldPath, newPath);
            }
        }

        /// <summary>
        /// Releases the parsed data of every disk file that is not open in an editor; open files
        /// keep theirs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ReleaseAllDiskFiles()
        {
            int count = AllFilesCount;
            if (count <= 0)
                return;
            NodeList allFiles = AllFiles;
            for (int i = 0; i < count; i++)
            {
                SourceFile sourceFile = allFiles[i] as SourceFile;
                if (sourceFile != null && !sourceFile.IsOpened)
                    ReleaseDiskFile(sourceFile);
            }
        }

        /// <summary>
        /// Hands the file proxy back to the manager so it can drop the file's live parsed object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ReleaseDiskFile(SourceFile file)
        {
            DiskFilesManager.ReleaseObject((IDemandObjectProxy)file);
        }

        /// <summary>
        /// Identity check through FindAssembly; a null reference gives false.
        /// </summary>
        public bool HasReferenceTo(AssemblyReference assembly)
        {
            if (assembly == null)
                return false;
            return FindAssembly(assembly) != null;
        }

        /// <summary>
        /// Clears only the detail nodes; the cache's own assembly list is left as it is.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ClearAssemblies()
        {
            if (DetailNodes != NodeList.Empty)
                DetailNodes.Clear();
        }

        public bool ContainsReference(AssemblyReference reference)
        {
            return FindAssembly(reference) != null;
        }

        /// <summary>
        /// Elements found in project symbols by full name are defined in source and need no
        /// completion; anything else is passed to the cache. While the parser is busy the symbol
        /// lookup gives null, so completion goes to the cache.
        /// </summary>
        public void CompleteElementIfNeeded(IElement element)
        {
            if (element == null)
                return;
            IElement projectElement = FindElementByFullNameInsideProjectSymbols(element.FullName);
            if (projectElement != null)
                return;
            if (SourceModel != null)
                SourceModel.CompleteElementIfNeeded(element);
        }

        /// <summary>
        /// Forwards to the cache; without a cache nothing happens.
        /// </summary>
        public void CompleteElement(IElement element, bool full)
        {
            if (SourceModel != null)
                SourceModel.CompleteElement(element, full);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveDiskFile(string path)
        {
            RemoveDiskFile(path, true);
        }

        /// <summary>
        /// Clears the file's symbols while it is still registered, removes it from the manager,
        /// raises SourceFileRemoved, then removes the XAML companion if asked. Unknown paths are
        /// ignored.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void RemoveDiskFile(string path, bool removeXaml)
        {
            SourceFile sourceFile = FindDiskFile(path);
            if (sourceFile == null)
                return;
            ClearProjectSymbols(sourceFile);
            DiskFilesManager.RemoveDiskFile(path);
            OnSourceFileRemoved(sourceFile);
            if (removeXaml)
                RemoveXamlAutoGeneratedFile(path, "g");
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveDiskFile(SourceFile file)
        {
            if (file == null)
                return;
            RemoveDiskFile(file.Name);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenameDiskFile(string oldName, string newName)
        {
            RenameDiskFile(oldName, newName, true);
        }

        /// <summary>
        /// Renames in the manager, raises SourceFileRenamed, then renames the XAML companion unless
        /// renameXaml is false. Unknown old paths are ignored.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void RenameDiskFile(string oldPath, string newPath, bool renameXaml)
        {
            SourceFile sourceFile = FindDiskFile(oldPath);
            if (sourceFile == null)
                return;
            DiskFilesManager.RenameDiskFile(oldPath, newPath);
            OnSourceFileRenamed(sourceFile, oldPath, newPath);
            if (renameXaml)
                RenameXamlAutoGeneratedFile(oldPath, newPath, "g");
        }

        /// <summary>
        /// The directory has already moved, so its current files are listed at the new path and
        /// each is mapped back to the old path by file name. Only top-level files are renamed; a
        /// missing or unreadable directory does nothing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenameDirectory(string oldPath, string newPath)
        {
            if (oldPath == null || newPath == null)
                return;
            string[] files = null;
            try
            {
                files = Directory.GetFiles(newPath);
            }
            catch
            {
                files = null;
            }
            if (files == null || files.Length == 0)
                return;
            for (int count = files.Length, i = 0; i < count; i++)
            {
                string fileName = Path.GetFileName(files[i]);
                string oldFilePath = Path.Combine(oldPath, fileName);
                string newFilePath = Path.Combine(newPath, fileName);
                RenameDiskFile(oldFilePath, newFilePath);
            }
        }

        /// <summary>
        /// Finds or, for misc projects, adds the disk file, then opens it unless it is already
        /// open. A live parsed object held by the manager is opened too before the proxy joins the
        /// open-file list.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SourceFile OpenDiskFile(string path)
        {
            SourceFile sourceFile = DiskFilesManager.FindDiskFile(path);
            if (sourceFile == null)
            {
                if (IsMiscProject)
                    sourceFile = AddDiskFile(path);
                if (sourceFile == null)
                    return null;
            }
            if (sourceFile.IsOpened)
                return sourceFile;
            SourceFile aliveFile = DiskFilesManager.GetAliveObject((IDemandObjectProxy)sourceFile) as SourceFile;
            if (aliveFile != null)
                aliveFile.Open();
            AddSourceFile(sourceFile);
            sourceFile.Open();
            return sourceFile;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void CloseDiskFile(string path)
        {
            SourceFile sourceFile = DiskFilesManager.FindDiskFile(path);
            CloseDiskFile(sourceFile);
        }

        /// <summary>
        /// Detaches the file from the open list, re-links it to the project after RemoveSourceFile
        /// cleared its parent, then closes it. Misc projects also drop the file from the disk list,
        /// since they hold only opened files.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void CloseDiskFile(SourceFile file)
        {
            if (file == null)
                return;
            RemoveSourceFile(file);
            ((VisualStudioDocument)file).AssignProject((IProjectElement)this);
            file.Close();
            if (IsMiscProject)
                RemoveDiskFile(file);
        }

        /// <summary>
        /// Merges the incoming file into the registered disk-file proxy under a lock on the proxy
        /// and makes it the manager's live object; a null file simply drops the live object.
        /// Returns the proxy, or the argument unchanged when the path is not registered.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SourceFile SynchronizeDiskFile(string path, SourceFile file)
        {
            if (path == null || path.Length == 0)
                return file;
            SourceFile diskFile = DiskFilesManager.FindDiskFile(path);
            if (diskFile == null)
                return file;
            lock (diskFile)
            {
                if (file != null)
                {
                    ((VisualStudioDocument)file).AssignProject((IProjectElement)this);
                    diskFile.Synchronize(file);
                }
                DiskFilesManager.ReplaceObject((IDemandObjectProxy)diskFile, file);
            }
            return diskFile;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveSourceFile(string fullName)
        {
            SourceFile sourceFile = FindSourceFile(fullName);
            RemoveSourceFile(sourceFile);
        }

        /// <summary>
        /// Removing from the open list also clears the file's parent and sets its index to -1, so
        /// it no longer counts as a child of this project.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveSourceFile(SourceFile file)
        {
            if (file == null)
                return;
            if (InnerNodes == NodeList.Empty)
                return;
            if (!InnerNodes.Contains(file))
                return;
            InnerNodes.Remove(file);
            ((LanguageElement)file).SetParent((LanguageElement)null);
            ((LanguageElement)file).SetIndex(-1);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveImportedNamespace(string nameSpace)
        {
            _ImportedNamespaces.Remove(nameSpace);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveImportedConfigNamespace(string nameSpace)
        {
            _ImportedConfigNamespaces.Remove(nameSpace);
        }

        /// <summary>
        /// SyncProjectSymbols alone returns at once while the worker is busy; this variant waits
        /// for it first.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SyncProjectSymbolsAfterWait()
        {
            WaitForCacheParsingThreadIfNeeded();
            SyncProjectSymbols();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SyncProjectSymbols()
        {
            // While the worker parses, the sync is skipped instead of reading half-built tables.
            if (ParserThreadIsActive())
                return;
            if (SourceModel != null)
                SourceModel.SyncProjectSymbols();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void BuildProjectSymbols(SourceFile file)
        {
            if (SourceModel != null)
                SourceModel.BuildProjectSymbols(file);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void BuildProjectSymbols()
        {
            if (SourceModel != null)
                SourceModel.BuildProjectSymbols();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ClearProjectSymbols()
        {
            if (SourceModel != null)
                SourceModel.ClearProjectSymbols();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ClearProjectSymbols(SourceFile proxy)
        {
            if (SourceModel != null)
                SourceModel.ClearProjectSymbols(proxy);
        }

        /// <summary>
        /// Invalidates the symbols of every child file the document reports; a disposed document is
        /// skipped and exceptions are swallowed.
        /// </summary>
        private void InvalidateProjectSymbolsForChildren(SourceFile fileNode)
        {
            IDocument document = ((LanguageElement)fileNode).Document;
            if (document == null || document.IsDisposed || document.IsDisposing)
                return;
            try
            {
                string[] childPaths = document.GetChildFilePaths();
                if (childPaths == null || childPaths.Length == 0)
                    return;
                for (int count = childPaths.Length, i = 0; i < count; i++)
                {
                    string childPath = childPaths[i];
                    if (childPath != null && childPath.Length != 0)
                        InvalidateProjectSymbols(childPath);
                }
            }
            catch
            {
            }
        }

        public string GetFullPath(string path)
        {
            return GetFullPath((SourceFile)null, path);
        }

        /// <summary>
        /// Rooted paths are returned unchanged. A "~/" or "~\" prefix is resolved against the
        /// project directory, and other paths against the relative file's directory when known.
        /// Example: project "C:\P\P.csproj", file "C:\P\Views\a.aspx", path "../x.css" gives
        /// "C:\P\x.css"; "~/x.css" gives the same.
        /// </summary>
        public string GetFullPath(SourceFile relativeFile, string path)
        {
            if (Path.IsPathRooted(path))
                return path;
            string projectDir = base.FilePath;
            if (HasProjectFile)
                projectDir = Path.GetDirectoryName(base.FilePath);
            string relativeDir = null;
            if (relativeFile != null && !string.IsNullOrEmpty(((PathElement)relativeFile).FilePath))
                relativeDir = Path.GetDirectoryName(((PathElement)relativeFile).FilePath);
            string baseDir = projectDir;
            if (path.StartsWith("~/") || path.StartsWith("~\\"))
                path = path.Remove(0, 2);
            else if (!string.IsNullOrEmpty(relativeDir))
                baseDir = relativeDir;
            if (string.IsNullOrEmpty(baseDir))
                return null;
            path = Path.Combine(baseDir, path);
            return Path.GetFullPath(path);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void InvalidateProjectSymbols(string path)
        {
            InvalidateProjectSymbolsCore(path, false);
        }

        /// <summary>
        /// Records whether the file must be reloaded from disk, then invalidates its symbols; paths
        /// not in the project are ignored.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void InvalidateProjectSymbolsCore(string path, bool needReload)
        {
            SourceFile sourceFile = FindDiskFile(path);
            if (sourceFile == null)
                return;
            sourceFile.NeedReload = needReload;
            InvalidateProjectSymbols(sourceFile);
        }

        /// <summary>
        /// Closed projects and missing caches are skipped; the same check runs again after
        /// OnFarCacheChanged, which calls out to the solution and the source model service.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void InvalidateProjectSymbols(SourceFile fileNode)
        {
            if (fileNode == null)
                return;
            if (IsClosed || SourceModel == null)
                return;
            OnFarCacheChanged();
            if (IsClosed || SourceModel == null)
                return;
            SourceModel.InvalidateProjectSymbols(fileNode);
        }

        private void ClearSolutionResolvingCache()
        {
            SolutionElement solution = Solution as SolutionElement;
            if (solution != null)
                solution.ClearResolvingCache();
        }

        /// <summary>
        /// Clears the solution's resolving cache and notifies the source model service that cached
        /// cross-project data changed.
        /// </summary>
        protected virtual void OnFarCacheChanged()
        {
            ClearSolutionResolvingCache();
            if (!ParserServices.HasSourceModelService)
                return;
            ISourceModelService sourceModelService = ParserServices.SourceModelService;
            sourceModelService.OnFarCacheChanged();
        }

        [Obsolete("Use GetOpenFiles instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public LanguageElementCollection GetSourceFiles()
        {
            return GetOpenFiles();
        }

        /// <summary>
        /// Open files are the SourceFile children held in Nodes, unlike AllFiles, which lists every
        /// disk file.
        /// </summary>
        public LanguageElementCollection GetOpenFiles()
        {
            LanguageElementCollection result = new LanguageElementCollection();
            for (int count = Nodes.Count, i = 0; i < count; i++)
            {
                if (Nodes[i] is SourceFile)
                    result.Add((LanguageElement)(SourceFile)Nodes[i]);
            }
            return result;
        }

        /// <summary>
        /// Collects types and namespaces from every disk file, open or not.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public LanguageElementCollection GetTypesOrNamespaces()
        {
            LanguageElementCollection result = new LanguageElementCollection();
            NodeList allFiles = AllFiles;
            for (int i = 0; i < allFiles.Count; i++)
                result.Add(SourceModelUtils.GetTypesOrNamespaces(allFiles[i] as LanguageElement));
            return result;
        }

        /// <summary>
        /// Only module elements count as directly visible containers unless a subclass overrides
        /// this.
        /// </summary>
        public virtual IElementFilter GetDirectlyVisibleMembersFilter()
        {
            return new ElementTypeFilter(LanguageElementType.Module);
        }

        /// <summary>
        /// Base projects keep no separate files cache; subclasses may supply one.
        /// </summary>
        public virtual FilesCacheBase CreateFilesCache(SolutionElement parent)
        {
            return null;
        }

        public virtual void SetFilesCache(FilesCacheBase cache)
        {
        }

        /// <summary>
        /// Collects members named name from every module-type symbol in the project; the name
        /// filter follows the project's case sensitivity and handles generic name separators.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IElementCollection GetModuleMembers(string name)
        {
            IElementCollection result = new IElementCollection();
            HybridObjectStorage projectSymbols = ProjectSymbols;
            if (projectSymbols == null || projectSymbols.Count == 0)
                return result;
            ICollection values = projectSymbols.Values;
            if (values == null)
                return result;
            IElementFilter visibleFilter = GetDirectlyVisibleMembersFilter();
            bool hasGenericSeparator = LiteModelUtils.HasGenericNameSeparator(name);
            ElementNameFilter nameFilter = new ElementNameFilter(name, IsCaseSensitiveLanguage, hasGenericSeparator);
            foreach (object value in values)
            {
                IElement element = value as IElement;
                if (element != null && visibleFilter.Apply(element))
                {
                    ITypeElement typeElement = element as ITypeElement;
                    if (typeElement != null)
                    {
                        IMemberElementCollection members = typeElement.Members;
                        IElementCollection filtered = new IElementCollection();
                        ((NodeList)filtered).AddRange((ICollection)members);
                        filtered = nameFilter.Apply(filtered);
                        if (filtered != null && filtered.Count > 0)
                            result.AddRange((IEnumerable<IElement>)filtered);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the module-type symbols themselves whose names match, under the same filters as
        /// GetModuleMembers.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IElementCollection GetModules(string name)
        {
            IElementCollection result = new IElementCollection();
            HybridObjectStorage projectSymbols = ProjectSymbols;
            if (projectSymbols == null || projectSymbols.Count == 0)
                return result;
            ICollection values = projectSymbols.Values;
            if (values == null)
                return result;
            IElementFilter visibleFilter = GetDirectlyVisibleMembersFilter();
            ElementNameFilter nameFilter = new ElementNameFilter(name, IsCaseSensitiveLanguage, LiteModelUtils.HasGenericNameSeparator(name));
            foreach (object value in values)
            {
                ITypeElement typeElement = value as ITypeElement;
                if (typeElement != null && visibleFilter.Apply((IElement)typeElement) && nameFilter.Apply((IElement)typeElement))
                    result.Add((IElement)typeElement);
            }
            return result;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetRootNamespace(string namespaceName)
        {
            _RootNamespace = namespaceName;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetDefaultNamespace(string namespaceName)
        {
            _DefaultNamespace = namespaceName;
        }

        /// <summary>
        /// The loaded flag is set only for a non-null name, so passing null makes the next
        /// AssemblyName read query EnvDTE again.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetAssemblyName(string name)
        {
            _AssemblyName = name;
            _AssemblyNameLoaded = _AssemblyName != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetTargetFramework(FrameworkVersion targetFramework)
        {
            _TargetFramework = targetFramework;
        }

        /// <summary>
        /// A change to the project file refreshes CLR support, defines and options. A changed disk
        /// file is marked for reload, its symbols are invalidated and its live object dropped. An
        /// unknown path may be adopted as generated code, or else invalidates the assembly
        /// reference whose local path matches it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void NotifyFileChanged(string path)
        {
            if (path == null || path.Length == 0)
                return;
            if (!string.IsNullOrEmpty(path) && string.Compare(path, base.FilePath, true) == 0)
            {
                UpdateCLRSupportType();
                UpdateDefines();
                UpdateOptions();
            }
            SourceFile sourceFile = FindDiskFile(path);
            if (sourceFile == null)
            {
                sourceFile = AddSLGeneratedCodeFileIfNeeded(path);
                if (sourceFile == null)
                    sourceFile = AddLightSwitchGeneratedFileIfNeeded(path);
                if (sourceFile == null)
                {
                    foreach (AssemblyReference reference in SourceModel.Assemblies)
                    {
                        if (string.Compare(reference.LocalPath, path, true) == 0)
                        {
                            reference.InvalidateAssembly();
                            break;
                        }
                    }
                    return;
                }
            }
            sourceFile.NeedReload = true;
            InvalidateProjectSymbols(sourceFile);
            DiskFilesManager.ReplaceObject((IDemandObjectProxy)sourceFile, null);
        }

        /// <summary>
        /// Set false by the constructors; OnReferenceResolved does nothing until it becomes true.
        /// </summary>
        internal bool ProjectIsParsed { get; set; }

        /// <summary>
        /// Finds the EnvDTE project in the active solution whose Name equals this project's Name
        /// exactly.
        /// </summary>
        public EnvDTE.Project GetEnvDTEProject()
        {
            if (!ParserServices.HasSolutionService || ParserServices.SolutionService == null)
                return null;
            EnvDTE.Solution solution = ParserServices.SolutionService.Active;
            if (solution == null)
                return null;
            ArrayList projects = EnvDTEUtils.GetProjects(solution);
            if (projects == null)
                return null;
            for (int count = projects.Count, i = 0; i < count; i++)
            {
                EnvDTE.Project project = projects[i] as EnvDTE.Project;
                if (project != null && project.Name == Name)
                    return project;
            }
            return null;
        }

        /// <summary>
        /// Swaps references that came from EnvDTE without a file path for their now-resolved EnvDTE
        /// counterparts; HandleProcessCorruptedStateExceptions lets the catch below also observe
        /// corrupted-state exceptions from the COM calls, and everything caught is logged.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        internal void OnReferenceResolved()
        {
            try
            {
                if (!ProjectIsParsed)
                    return;
                EnvDTE.Project project = GetEnvDTEProject();
                if (project == null)
                    return;
                VSLangProj.VSProject vsProject = project.Object as VSLangProj.VSProject;
                if (vsProject == null || vsProject.References == null)
                    return;
                List<AssemblyReference> unresolvedReferences = new List<AssemblyReference>();
                List<VSLangProj.Reference> resolvedReferences = new List<VSLangProj.Reference>();
                foreach (AssemblyReference reference in SourceModel.Assemblies)
                {
                    // Only assembly references from EnvDTE that have a name but no file path are
                    // candidates.
                    if (!reference.IsProjectReference && reference.FromVS && !string.IsNullOrEmpty(reference.Name) && string.IsNullOrEmpty(reference.FilePath))
                    {
                        VSLangProj.Reference vsReference = vsProject.References.Find(reference.Name);
                        if (vsReference != null && !string.IsNullOrEmpty(vsReference.Path))
                        {
                            unresolvedReferences.Add(reference);
                            resolvedReferences.Add(vsReference);
                        }
                    }
                }
                if (unresolvedReferences.Count != resolvedReferences.Count)
                    return;
                // Each stale reference is removed before its resolved replacement is added,
                // keeping the pairs in step by index.
                for (int i = 0; i < unresolvedReferences.Count; i++)
                {
                    RemoveReference(unresolvedReferences[i]);
                    AddReference(resolvedReferences[i]);
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Adopts a file only when it sits directly in the given folder under the project root.
        /// Example: root "C:\P", folder "Generated_Code", path "C:\P\Generated_Code\a.cs" is added;
        /// "C:\P\Generated_Code\Sub\b.cs" is not.
        /// </summary>
        private SourceFile AddGeneratedCodeFileIfNeeded(string path, string folder)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            string fileDir = Path.GetDirectoryName(path);
            if (!fileDir.EndsWith(folder))
                return null;
            string projectRoot = GetProjectRoot();
            if (string.IsNullOrEmpty(projectRoot))
                return null;
            if (!Directory.Exists(projectRoot))
                return null;
            string generatedDir = Path.Combine(projectRoot, folder);
            if (!Directory.Exists(generatedDir))
                return null;
            // The earlier EndsWith test is case-sensitive, while this final directory comparison
            // ignores case.
            if (string.Compare(generatedDir, fileDir, true) != 0)
                return null;
            return AddDiskFile(path);
        }

        private SourceFile AddSLGeneratedCodeFileIfNeeded(string path)
        {
            return AddGeneratedCodeFileIfNeeded(path, "Generated_Code");
        }

        private SourceFile AddLightSwitchGeneratedFileIfNeeded(string path)
        {
            // Only projects whose type GUIDs mark them as LightSwitch get their generated folder
            // adopted.
            if (!IsLightSwitch)
                return null;
            return AddGeneratedCodeFileIfNeeded(path, "GeneratedArtifacts");
        }

        /// <summary>
        /// Runs under the same lock as cache creation, so no new cache can appear mid-close;
        /// _IsClosed is set in finally, so the project counts as closed even if a step throws.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Close()
        {
            lock (this)
            {
                try
                {
                    // Macro calls are written before the cache is cleared, while it still holds
                    // them.
                    if (SourceModel != null)
                        SourceModel.WriteMacrosCalls();
                    OnFarCacheChanged();
                    OnClose();
                    ClearAssemblies();
                    ClearSourceModelCache();
                    DiskFilesWatcher.Stop();
                }
                finally
                {
                    _IsClosed = true;
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void StopFileWatcher()
        {
            if (_DiskFilesWatcher != null)
                _DiskFilesWatcher.Stop();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void StartFileWatcher()
        {
            if (_DiskFilesWatcher != null)
                _DiskFilesWatcher.Start();
        }

        public string GenerateUniqueBaseFileName(string baseFileName)
        {
            return GenerateUniqueBaseFileName(baseFileName, (string)null);
        }

        /// <summary>
        /// Returns baseFileName if no such file exists, else the first free name with a counter
        /// appended. Example: "Form" exists but "Form1" does not, giving "Form1". After 100 checks
        /// it returns baseFileName + 100 without testing it.
        /// </summary>
        public string GenerateUniqueBaseFileName(string baseFileName, string ext)
        {
            if (baseFileName == null || baseFileName.Length == 0)
            {
                Log.SendErrorWithStackTrace("Could not get a unique base file name because \"baseFileName\" is null or empty.");
                return string.Empty;
            }
            string candidate = baseFileName;
            for (int i = 1; i <= 100; i++)
            {
                if (!SearchProjectForBaseFileName(candidate, ext))
                    break;
                candidate = baseFileName + i;
            }
            return candidate;
        }

        public bool SearchProjectForBaseFileName(string baseFileName)
        {
            return SearchProjectForBaseFileName(baseFileName, (string)null);
        }

        /// <summary>
        /// Checks the disk with File.Exists at the path BuildFilePath gives, not the project's file
        /// list.
        /// </summary>
        public bool SearchProjectForBaseFileName(string baseFileName, string ext)
        {
            if (AllFiles == null)
                return false;
            if (baseFileName == null || baseFileName.Length == 0)
                return false;
            return File.Exists(BuildFilePath(baseFileName, ext));
        }

        public string BuildFilePath(string baseFileName)
        {
            return BuildFilePath(baseFileName, (string)null);
        }

        /// <summary>
        /// Places the file next to the project file; a null extension takes the first entry of the
        /// language's semicolon-separated list. Example: project "C:\P\P.csproj", "Form1" and ".cs"
        /// give "C:\P\Form1.cs".
        /// </summary>
        public string BuildFilePath(string baseFileName, string ext)
        {
            if (base.FilePath == null || base.FilePath.Length == 0)
                return string.Empty;
            if (baseFileName == null || baseFileName.Length == 0)
                return string.Empty;
            if (ext == null)
            {
                ILanguageService languageService = ParserServices.LanguageService;
                string[] extensions = languageService.SupportedFileExtensions.Split(new char[] { ';' });
                if (extensions == null || extensions.Length == 0)
                {
                    Log.SendErrorWithStackTrace("Could not get file path because the list of support file extensions for the active language could not be retrieved.");
                    return string.Empty;
                }
                ext = extensions[0];
            }
            string fileName = Path.ChangeExtension(baseFileName, ext);
            string directory = Path.GetDirectoryName(base.FilePath);
            return Path.Combine(directory, fileName);
        }

        /// <summary>
        /// Creates an empty project and copies state from this one.
        /// </summary>
        public override BaseElement Clone(ElementCloneOptions options)
        {
            ProjectElement clone = new ProjectElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public bool IsBuiltInType(string name)
        {
            return IsBuiltInType((IElement)null, name);
        }

        /// <summary>
        /// The language comes from the element when one is given, otherwise from the project;
        /// without a language service nothing counts as built in.
        /// </summary>
        public bool IsBuiltInType(IElement element, string name)
        {
            if (!ParserServices.HasLanguageService)
                return false;
            ILanguageService languageService = ParserServices.LanguageService;
            string languageID = element != null ? languageService.GetLanguageID(element) : Language;
            return languageService.IsBuiltInType(name, languageID);
        }

        public string GetFullTypeName(string name)
        {
            return GetFullTypeName((IElement)null, name);
        }

        /// <summary>
        /// Returns the name unchanged when no language service is available.
        /// </summary>
        public string GetFullTypeName(IElement element, string name)
        {
            if (!ParserServices.HasLanguageService)
                return name;
            ILanguageService languageService = ParserServices.LanguageService;
            string languageID = element != null ? languageService.GetLanguageID(element) : Language;
            return languageService.GetFullTypeName(name, languageID);
        }

        public string GetSimpleTypeName(string name)
        {
            return GetSimpleTypeName((IElement)null, name);
        }

        /// <summary>
        /// Returns the name unchanged when no language service is available.
        /// </summary>
        public string GetSimpleTypeName(IElement element, string name)
        {
            if (!ParserServices.HasLanguageService)
                return name;
            ILanguageService languageService = ParserServices.LanguageService;
            string languageID = element != null ? languageService.GetLanguageID(element) : Language;
            return languageService.GetSimpleTypeName(name, languageID);
        }

        /// <summary>
        /// Uses GetAppropriateParser to choose between the project's parser and the document's own;
        /// null when neither is found.
        /// </summary>
        public virtual LanguageElement Parse(ParserContext context, ISourceReader reader)
        {
            ParserBase parser = GetAppropriateParser(context);
            if (parser == null)
                return null;
            return parser.Parse(context, reader);
        }

        public virtual LanguageElementCollection GetDefaultProjectSymbols()
        {
            return null;
        }

        /// <summary>
        /// Gives "&lt;cache root&gt;\Projects\&lt;hash of project path&gt;", or empty when either
        /// the project path or the cache root is missing.
        /// </summary>
        public string GetStorageBasePath()
        {
            if (string.IsNullOrEmpty(base.FilePath))
                return string.Empty;
            string storageRoot = ZenmeRixPaths.GetInstance().CacheStorageRoot;
            if (string.IsNullOrEmpty(storageRoot))
                return string.Empty;
            storageRoot = Path.Combine(storageRoot, STR_ProjectsFolder);
            return Path.Combine(storageRoot, CacheUtils.GetHashedFileName(base.FilePath));
        }

        /// <summary>
        /// Directory of the project file; empty when no path is set.
        /// </summary>
        public string GetProjectRoot()
        {
            if (string.IsNullOrEmpty(base.FilePath))
                return string.Empty;
            return Path.GetDirectoryName(base.FilePath);
        }

        /// <summary>
        /// Storage is provided by the source model service for this project; null when no such
        /// service is registered.
        /// </summary>
        public IDecoupledStorage GetStorage(string page)
        {
            if (!ParserServices.HasSourceModelService)
                return null;
            ISourceModelService sourceModelService = ParserServices.SourceModelService;
            return sourceModelService.GetStorage(this, page);
        }

        public IDecoupledStorage GetStorage(string category, string page)
        {
            if (!ParserServices.HasSourceModelService)
                return null;
            ISourceModelService sourceModelService = ParserServices.SourceModelService;
            return sourceModelService.GetStorage(this, category, page);
        }

        /// <summary>
        /// Parsing can change what names resolve to, so the solution's resolving cache is cleared.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnParsed()
        {
            ClearSolutionResolvingCache();
        }

        /// <summary>
        /// Merges the symbols and then persists the project macros through the cache.
        /// </summary>
        public void SetDefines(string[] defines)
        {
            SetDefinesCore(defines);
            WriteProjectMacros();
        }

        /// <summary>
        /// Each symbol maps to itself as its value; existing keys keep their current value, and the
        /// cached key array is reset.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetDefinesCore(string[] defines)
        {
            if (defines == null || defines.Length == 0)
                return;
            foreach (string define in defines)
            {
                if (!ValueDefines.ContainsKey(define))
                    ValueDefines.Add(define, define);
            }
            _Defines = null;
        }

        /// <summary>
        /// Pairs with null values are skipped; existing keys are overwritten and new keys added.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetDefinesCore(Dictionary<string, object> defines)
        {
            if (defines == null || defines.Count == 0)
                return;
            Dictionary<string, object>.KeyCollection keys = defines.Keys;
            foreach (string key in keys)
            {
                object value = defines[key];
                if (value != null)
                {
                    if (ValueDefines.ContainsKey(key))
                        ValueDefines[key] = value;
                    else
                        ValueDefines.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Merges the valued symbols and then persists the project macros.
        /// </summary>
        public void SetDefines(Dictionary<string, object> defines)
        {
            SetDefinesCore(defines);
            WriteProjectMacros();
        }

        /// <summary>
        /// Handing out a new dictionary invalidates the cached key array too.
        /// </summary>
        private Dictionary<string, object> GetValueDefines()
        {
            _Defines = null;
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Compares only the file-name part, ignoring case, so files with the same name in
        /// different folders all match.
        /// </summary>
        public IEnumerable<SourceFile> GetFilesByName(string name)
        {
            Predicate<SourceFile> predicate = file =>
            {
                if (file == null)
                    return false;
                string fileName = Path.GetFileName(file.Name);
                return string.Compare(fileName, name, true) == 0;
            };
            return GetFiles(predicate);
        }

        /// <summary>
        /// Lazy iterator over AllFiles; entries that are not SourceFile reach the predicate as
        /// null.
        /// </summary>
        public IEnumerable<SourceFile> GetFiles(Predicate<SourceFile> predicate)
        {
            if (predicate == null)
                yield break;
            NodeList allFiles = AllFiles;
            if (allFiles == null)
                yield break;
            int count = allFiles.Count;
            for (int i = 0; i < count; i++)
            {
                SourceFile sourceFile = allFiles[i] as SourceFile;
                if (predicate(sourceFile))
                    yield return sourceFile;
            }
        }

        /// <summary>
        /// Scans each file's lite elements for attributes targeting the assembly, both inside
        /// attribute sections and standalone; nothing is yielded without a cache or file tables.
        /// </summary>
        public IEnumerable<IAttributeElement> GetAssemblyAttributes()
        {
            ProjectSourceModelCache sourceModel = SourceModel;
            if (sourceModel == null)
                yield break;
            if (sourceModel.FileTables == null)
                yield break;
            foreach (FileReferencesCache table in sourceModel.FileTables.Values)
            {
                foreach (IElement element in (NodeList)table.LiteElements)
                {
                    if (element.ElementType == LanguageElementType.AttributeSection)
                    {
                        IAttributeSectionElement section = (IAttributeSectionElement)element;
                        foreach (IAttributeElement attribute in (IEnumerable)((IHasAttributes)section).Attributes)
                        {
                            if (attribute.TargetType == AttributeTargetType.Assembly)
                                yield return attribute;
                        }
                    }
                    if (element.ElementType == LanguageElementType.Attribute)
                    {
                        IAttributeElement attribute = (IAttributeElement)element;
                        if (attribute.TargetType == AttributeTargetType.Assembly)
                            yield return attribute;
                    }
                }
            }
        }

        /// <summary>
        /// Created on first access with the current language service; AllFiles and AllFilesCount
        /// read the field directly and do not force creation.
        /// </summary>
        protected internal SourceFileManager DiskFilesManager
        {
            get
            {
                if (_DiskFilesManager == null)
                    _DiskFilesManager = new SourceFileManager(ParserServices.LanguageService);
                return _DiskFilesManager;
            }
        }

        private DiskFilesWatcher DiskFilesWatcher
        {
            get
            {
                if (_DiskFilesWatcher == null)
                    _DiskFilesWatcher = new DiskFilesWatcher(this);
                return _DiskFilesWatcher;
            }
        }

        /// <summary>
        /// Computed once from the language service for this project's Language; if no service
        /// exists at that moment, false is cached for good.
        /// </summary>
        public bool SupportsRootNamespace
        {
            get
            {
                if (!_SupportsRootNamespace.HasValue)
                {
                    if (!ParserServices.HasLanguageService)
                    {
                        _SupportsRootNamespace = false;
                    }
                    else
                    {
                        ILanguageService languageService = ParserServices.LanguageService;
                        _SupportsRootNamespace = languageService.SupportsRootNamespace(Language);
                    }
                }
                return _SupportsRootNamespace.HasValue && _SupportsRootNamespace.Value;
            }
        }

        public bool IsClosed
        {
            get { return _IsClosed; }
        }

        public string Kind
        {
            get { return _Kind; }
        }

        public string ProjectTypeGuids
        {
            get { return _ProjectTypeGuids; }
        }

        public string FullName
        {
            get { return _FullName; }
        }

        [Obsolete("Use OpenFileCount instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int SourceFileCount
        {
            get { return OpenFileCount; }
        }

        /// <summary>
        /// Builds the open-file collection each time it is read.
        /// </summary>
        public int OpenFileCount
        {
            get
            {
                NodeList openFiles = GetOpenFiles();
                if (openFiles == null)
                    return 0;
                return openFiles.Count;
            }
        }

        [Obsolete("Use OpenFiles instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public NodeList SourceFiles
        {
            get { return OpenFiles; }
        }

        public NodeList OpenFiles
        {
            get { return GetOpenFiles(); }
        }

        [Obsolete("Use AllFilesCount instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int DiskFileCount
        {
            get { return AllFilesCount; }
        }

        /// <summary>
        /// Zero before the manager exists, so reading it never creates one.
        /// </summary>
        public int AllFilesCount
        {
            get
            {
                if (_DiskFilesManager == null)
                    return 0;
                return AllFiles.Count;
            }
        }

        [Obsolete("Use AllFiles instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public NodeList DiskFiles
        {
            get { return AllFiles; }
        }

        /// <summary>
        /// Returns NodeList.Empty until the manager exists; afterwards the manager's own list, not
        /// a copy.
        /// </summary>
        public NodeList AllFiles
        {
            get
            {
                if (_DiskFilesManager == null)
                    return NodeList.Empty;
                return _DiskFilesManager.DiskFiles;
            }
        }

        /// <summary>
        /// Reads assembly references from the CPS project info and adds each one that has a full
        /// path. One failing reference is logged and skipped; a failure of the whole step is logged
        /// too.
        /// </summary>
        private void LoadCPSProjectAssemblyReferences()
        {
            try
            {
                if (_CPSAssembliesLoaded)
                    return;
                EnvDTE.Project project = ParserServices.SolutionService.FindEnvDTEProject(Name);
                if (project == null)
                    return;
                ProjectInfo projectInfo = DevExpress.CodeRush.VSCore.Manager.CPSProject.CreateProjectInfo(project);
                if (projectInfo == null)
                    return;
                ReferenceInfo[] references = projectInfo.GetAssemblyReferences();
                for (int count = references.Length, i = 0; i < count; i++)
                {
                    try
                    {
                        ReferenceInfo referenceInfo = references[i];
                        if (string.IsNullOrEmpty(referenceInfo.FullPath))
                            continue;
                        AssemblyReference reference = new AssemblyReference(referenceInfo);
                        AddReference(reference);
                    }
                    catch (Exception ex)
                    {
                        Log.SendException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            finally
            {
                _CPSAssembliesLoaded = true;
            }
        }

        /// <summary>
        /// Adds web-site references from the project info, resolving each one's path by strong
        /// name. The loaded flag is set only once a reference has been added, so an early return
        /// leaves it false and the next access retries.
        /// </summary>
        private void LoadWebProjectAssemblyReferences()
        {
            try
            {
                if (_WebAssembliesLoaded)
                    return;
                EnvDTE.Project project = ParserServices.SolutionService.FindEnvDTEProject(Name);
                if (project == null)
                    return;
                ProjectInfo projectInfo = DevExpress.CodeRush.VSCore.Manager.WebProject.CreateProjectInfo(project);
                if (projectInfo == null)
                    return;
                ReferenceInfo[] references = projectInfo.GetAssemblyReferences();
                for (int count = references.Length, i = 0; i < count; i++)
                {
                    try
                    {
                        ReferenceInfo referenceInfo = references[i];
                        if (string.IsNullOrEmpty(referenceInfo.FullPath))
                            continue;
                        AssemblyReference reference = new AssemblyReference(referenceInfo);
                        string assemblyPath = DevExpress.ZenmeRix.AssemblyResolver.Resolver.Instance.GetAssemblyPath(referenceInfo.StrongName, (DevExpress.ZenmeRix.AssemblyResolver.IResolvingContext)new DevExpress.CodeRush.StructuralParser.Resolving.ResolvingContext(referenceInfo.Project));
                        if (!string.IsNullOrEmpty(assemblyPath))
                            reference.SetFilePath(assemblyPath);
                        AddReference(reference);
                        _WebAssembliesLoaded = true;
                    }
                    catch (Exception ex)
                    {
                        Log.SendException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Reading this property can load references first: web sites load theirs, and projects
        /// whose Kind equals the GUID below load CPS references.
        /// </summary>
        public NodeList AssemblyReferences
        {
            get
            {
                if (IsWebSite)
                    LoadWebProjectAssemblyReferences();
                if (Kind == "{8BB2217D-0F2D-49D1-97BC-3654ED321F3B}")
                    LoadCPSProjectAssemblyReferences();
                return DetailNodes;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ProjectSourceModelCache SourceModel
        {
            get { return GetSourceModelCache(default(ScopeOptions)); }
        }

        /// <summary>
        /// Double-checked creation: the fast path returns the cache without locking, and the lock
        /// makes sure only one cache is built and attached. The options matter only for that first
        /// build.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ProjectSourceModelCache GetSourceModelCache(ScopeOptions options)
        {
            if (_IsClosed)
                return null;
            if (_SourceModel != null)
                return _SourceModel;
            lock (this)
            {
                if (_IsClosed)
                    return null;
                if (_SourceModel != null)
                    return _SourceModel;
                _SourceModel = CreateSourceModel(options);
                if (_SourceModel != null)
                    ((VisualStudioDocument)_SourceModel).AssignProject((IProjectElement)this);
                return _SourceModel;
            }
        }

        /// <summary>
        /// Null when no cache exists, which most lookups treat as "not found".
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public HybridObjectStorage ProjectSymbols
        {
            get
            {
                if (SourceModel == null)
                    return null;
                return SourceModel.ProjectSymbols;
            }
        }

        /// <summary>
        /// Maps each SourceFile to its FileReferencesCache; null without a cache.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Hashtable FileTables
        {
            get
            {
                if (SourceModel == null)
                    return null;
                return SourceModel.FileTables;
            }
        }

        /// <summary>
        /// A project is its own project.
        /// </summary>
        public override IProjectElement Project
        {
            get { return this; }
        }

        public bool IsMiscProject
        {
            get { return EnvDTEUtils.IsMiscProject(Kind); }
        }

        public bool IsUnmodeledProject
        {
            get { return EnvDTEUtils.IsUnmodeledProject(Kind); }
        }

        public bool IsValidProject
        {
            get { return EnvDTEUtils.IsValidProject(Kind); }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Project; }
        }

        public StringCollection ImportedNamespaces
        {
            get { return _ImportedNamespaces; }
        }

        public StringCollection ImportedConfigNamespaces
        {
            get { return _ImportedConfigNamespaces; }
        }

        public string RootNamespace
        {
            get { return _RootNamespace; }
        }

        public bool HasRootNamespace
        {
            get { return _RootNamespace != null; }
        }

        /// <summary>
        /// Always empty for web sites. Only a non-null property value is cached, so a project
        /// without the property asks EnvDTE again on each read.
        /// </summary>
        public string DefaultNamespace
        {
            get
            {
                if (IsWebSite)
                    return string.Empty;
                if (_DefaultNamespace != null)
                    return _DefaultNamespace;
                string value = GetPropertyValue(STR_DefaultNamespace);
                if (value != null)
                    _DefaultNamespace = value;
                return _DefaultNamespace;
            }
        }

        /// <summary>
        /// The value is cached even when it is null, until SetAssemblyName or
        /// UpdateCachedPropertiesValues clears it.
        /// </summary>
        public string AssemblyName
        {
            get
            {
                if (_AssemblyNameLoaded)
                    return _AssemblyName;
                _AssemblyName = GetPropertyValue(STR_AssemblyName);
                _AssemblyNameLoaded = true;
                return _AssemblyName;
            }
        }

        /// <summary>
        /// Reads only the cached field, so it stays false until DefaultNamespace has been read
        /// successfully.
        /// </summary>
        public bool HasDefaultNamespace
        {
            get { return _DefaultNamespace != null; }
        }

        /// <summary>
        /// Per-element language sensitivity when a language service and element exist; otherwise
        /// falls back to the project's setting.
        /// </summary>
        public bool IsCaseSensitive(IElement element)
        {
            if (!ParserServices.HasLanguageService || element == null)
                return IsCaseSensitiveLanguage;
            return ParserServices.LanguageService.IsLanguageCaseSensitive(element);
        }

        /// <summary>
        /// The flag is set before the answer is computed; without a language service the project is
        /// treated as case-sensitive and that answer is cached.
        /// </summary>
        public bool IsCaseSensitiveLanguage
        {
            get
            {
                if (_IsCaseSensitiveLanguageSet)
                    return _IsCaseSensitiveLanguage;
                _IsCaseSensitiveLanguageSet = true;
                if (!ParserServices.HasLanguageService)
                {
                    _IsCaseSensitiveLanguage = true;
                    return _IsCaseSensitiveLanguage;
                }
                ILanguageService languageService = ParserServices.LanguageService;
                _IsCaseSensitiveLanguage = languageService.IsCaseSensitiveLanguage(Language);
                return _IsCaseSensitiveLanguage;
            }
        }

        /// <summary>
        /// These kind properties only report whether ProjectTypeGuids contains the given GUID.
        /// </summary>
        public bool IsWinRTProject
        {
            get { return ContainsProjectTypeGuid("{BC8A1FFA-BEE3-4634-8014-F334798102B3}"); }
        }

        public bool IsUWPProject
        {
            get { return ContainsProjectTypeGuid("{A5A43C5B-DE2A-4C0C-9213-0A381AF9435A}"); }
        }

        public bool IsWpfProject
        {
            get { return ContainsProjectTypeGuid("{60DC8134-EBA5-43B8-BCC9-BB4BC16C2548}"); }
        }

        public bool IsSilverlightProject
        {
            get { return ContainsProjectTypeGuid("{A1591282-1198-4647-A2B1-27E5FF5F6F3B}"); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GetMvcVersion()
        {
            if (AssemblyReferences == null)
                return -1;
            foreach (LanguageElement element in AssemblyReferences)
            {
                AssemblyReference reference = element as AssemblyReference;
                if (reference != null && string.Compare(reference.Name, "System.Web.Mvc", true) == 0)
                {
                    string version = reference.Version;
                    if (string.IsNullOrEmpty(version))
                        return -1;
                    string majorVersion = version.Split(new char[] { '.' })[0];
                    try
                    {
                        return int.Parse(majorVersion);
                    }
                    catch
                    {
                        return -1;
                    }
                }
            }
            return -1;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use IsMvcProject")]
        public bool IsMvc1Project
        {
            get { return ContainsProjectTypeGuid("{603C0E0B-DB56-11DC-BE95-000D561079B0}"); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use IsMvcProject")]
        public bool IsMvc2Project
        {
            get { return ContainsProjectTypeGuid("{F85E285D-A4E0-4152-9332-AB1D724D3325}"); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use IsMvcProject")]
        public bool IsMvc3Project
        {
            get { return ContainsProjectTypeGuid("{E53F8FEA-EAE0-44A6-8774-FFD645390401}"); }
        }

        /// <summary>
        /// True when any of four type GUIDs is present, or failing that when a positive MVC
        /// reference version is found.
        /// </summary>
        public bool IsMvcProject
        {
            get
            {
                if (ContainsProjectTypeGuid("{603C0E0B-DB56-11DC-BE95-000D561079B0}") || ContainsProjectTypeGuid("{F85E285D-A4E0-4152-9332-AB1D724D3325}") || ContainsProjectTypeGuid("{E53F8FEA-EAE0-44A6-8774-FFD645390401}") || ContainsProjectTypeGuid("{E3E379DF-F4C6-4180-9B81-6769533ABE47}"))
                    return true;
                return GetMvcVersion() > 0;
            }
        }

        /// <summary>
        /// Either of two type GUIDs qualifies.
        /// </summary>
        public bool IsLightSwitch
        {
            get { return ContainsProjectTypeGuid("{DA98106F-DEFA-4A62-8804-0BD2F166A45D}") || ContainsProjectTypeGuid("{8BB0C5E8-0616-4F60-8E55-A43933E57E9C}"); }
        }

        public string Language
        {
            get { return _Language; }
            set { _Language = value; }
        }

        public virtual bool SupportsCLRSettings
        {
            get { return false; }
        }

        /// <summary>
        /// Reads the "ManagedExtensions" property of the active configuration; any exception while
        /// walking the configuration gives null.
        /// </summary>
        private EnvDTE.Property GetCLRSupportProperty()
        {
            // Returns null when either CLR settings or the solution service are unavailable.
            if (!SupportsCLRSettings || !ParserServices.HasSolutionService)
                return null;
            EnvDTE.Project project = ParserServices.SolutionService.FindEnvDTEProject(Name);
            if (project == null)
                return null;
            try
            {
                return project.ConfigurationManager.ActiveConfiguration.Properties.Item("ManagedExtensions");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Scans the EnvDTE project properties, which are 1-based, for an exact name match. A
        /// property whose value is not a string gives null, as do a missing project and any
        /// exception.
        /// </summary>
        private string GetPropertyValue(string propertyName)
        {
            try
            {
                if (!ParserServices.HasSolutionService)
                    return null;
                EnvDTE.Project project = ParserServices.SolutionService.FindEnvDTEProject(Name);
                if (project == null)
                    return null;
                EnvDTE.Properties properties = project.Properties;
                if (properties == null)
                    return null;
                for (int i = 1; i <= properties.Count; i++)
                {
                    EnvDTE.Property property = properties.Item(i);
                    if (property != null && property.Name == propertyName)
                        return property.Value as string;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sets the cached field directly, without touching the EnvDTE property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetCLRSupport(CLRSupportType type)
        {
            _CLRSupport = type;
        }

        /// <summary>
        /// Without the property, the default support value is used; if the property value cannot be
        /// cast, the previous value stays.
        /// </summary>
        private void UpdateCLRSupportType()
        {
            CLRSupportType defaultSupport = CLRSupportType.CLRSupport;
            EnvDTE.Property property = GetCLRSupportProperty();
            if (property == null)
            {
                _CLRSupport = defaultSupport;
                return;
            }
            try
            {
                _CLRSupport = (CLRSupportType)property.Value;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The getter returns the cached field, while the setter writes only the EnvDTE property,
        /// so the getter shows a new value only after UpdateCLRSupportType runs.
        /// </summary>
        public CLRSupportType CLRSupport
        {
            get { return _CLRSupport; }
            set
            {
                EnvDTE.Property property = GetCLRSupportProperty();
                if (property == null)
                    return;
                try
                {
                    property.Value = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The setter does nothing when the project has no CLR settings or is already in the
        /// requested state; otherwise it switches between no CLR support and CLR support.
        /// </summary>
        public bool HasNativeCompileOptions
        {
            get { return CLRSupport == CLRSupportType.NoCLRSupport; }
            set
            {
                if (!SupportsCLRSettings)
                    return;
                CLRSupportType currentSupport = CLRSupport;
                if (value && currentSupport == CLRSupportType.NoCLRSupport)
                    return;
                if (!value && currentSupport != CLRSupportType.NoCLRSupport)
                    return;
                if (value)
                {
                    CLRSupport = CLRSupportType.NoCLRSupport;
                    return;
                }
                CLRSupport = CLRSupportType.CLRSupport;
            }
        }

        /// <summary>
        /// Gated by the global language service's SupportsCLRSettings, not this project's
        /// SupportsCLRSettings.
        /// </summary>
        public bool HasOldSyntaxCompileOptions
        {
            get { return CLRSupport == CLRSupportType.OldSyntaxCLRSupport; }
            set
            {
                if (ParserServices.LanguageService == null || !ParserServices.LanguageService.SupportsCLRSettings)
                    return;
                CLRSupport = CLRSupportType.OldSyntaxCLRSupport;
            }
        }

        [Obsolete("Use AllOpenFiles instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable AllSourceFiles
        {
            get { return AllOpenFiles; }
        }

        /// <summary>
        /// A fresh collection of open files on each read.
        /// </summary>
        public IEnumerable AllOpenFiles
        {
            get
            {
                LanguageElementCollection openFiles = GetOpenFiles();
                return openFiles;
            }
        }

        /// <summary>
        /// Lazily walks every disk file's namespaces; each item of AllFiles is cast to SourceFile
        /// by the foreach.
        /// </summary>
        public IEnumerable AllNamespaces
        {
            get
            {
                foreach (SourceFile sourceFile in AllFiles)
                {
                    foreach (Namespace nameSpace in sourceFile.AllNamespaces)
                        yield return nameSpace;
                }
            }
        }

        /// <summary>
        /// Lazily walks every disk file's type declarations, in file order.
        /// </summary>
        public IEnumerable AllTypes
        {
            get
            {
                foreach (SourceFile sourceFile in AllFiles)
                {
                    foreach (TypeDeclaration type in sourceFile.AllTypes)
                        yield return type;
                }
            }
        }

        /// <summary>
        /// Process-wide flag; setting the same value again is a no-op.
        /// </summary>
        public static bool UsingCodeModel
        {
            get { return _UsingCodeModel; }
            set
            {
                if (_UsingCodeModel == value)
                    return;
                _UsingCodeModel = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool UseSourceModelCache
        {
            get { return _UseSourceModelCache; }
            set { _UseSourceModelCache = value; }
        }

        public bool HasProjectFile
        {
            get { return _HasProjectFile; }
            set { _HasProjectFile = value; }
        }

        public bool IsWebSite
        {
            get { return _IsWebSite; }
            internal set { _IsWebSite = value; }
        }

        public bool IsWebApplication
        {
            get { return ContainsProjectTypeGuid("{349C5851-65DF-11DA-9384-00065B846F21}"); }
        }

        public bool IsCSharp
        {
            get { return ContainsProjectTypeGuid("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}"); }
        }

        public OptionStrict OptionStrict
        {
            get { return _OptionStrict; }
            set { _OptionStrict = value; }
        }

        public OptionInfer OptionInfer
        {
            get { return _OptionInfer; }
            set { _OptionInfer = value; }
        }

        public OptionExplicit OptionExplicit
        {
            get { return _OptionExplicit; }
            set { _OptionExplicit = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public FrameworkVersion TargetFramework
        {
            get { return _TargetFramework; }
            set { _TargetFramework = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool NotImportStdLib
        {
            get { return _NotImportStdLib; }
            set { _NotImportStdLib = value; }
        }

        /// <summary>
        /// Converts the NodeList result to a typed array; a null result becomes an empty array.
        /// </summary>
        FilteredSourceFile[] IProjectElement.FilterDiskFiles(string name)
        {
            NodeList filtered = FilterDiskFiles(name);
            if (filtered == null)
                return new FilteredSourceFile[0];
            return (FilteredSourceFile[])filtered.ToArray(typeof(FilteredSourceFile));
        }

        FilteredSourceFile[] IProjectElement.FilterDiskFiles(StringCollection names)
        {
            NodeList filtered = FilterDiskFiles(names);
            if (filtered == null)
                return new FilteredSourceFile[0];
            return (FilteredSourceFile[])filtered.ToArray(typeof(FilteredSourceFile));
        }

        /// <summary>
        /// Returns a new collection holding the current disk files, so later file changes do not
        /// alter it.
        /// </summary>
        ISourceFileCollection IProjectElement.GetAllFiles()
        {
            LiteSourceFileCollection result = new LiteSourceFileCollection();
            NodeList allFiles = AllFiles;
            if (allFiles == null)
                return result;
            ((NodeList)result).AddRange((ICollection)allFiles);
            return result;
        }

        IElement IProjectElement.FindByFullNameInsideAssemblies(string fullName, bool cache, bool caseSensitive)
        {
            return FindByFullNameInsideAssemblies(fullName, cache, caseSensitive);
        }

        IElement IProjectElement.FindElementInsideDefaultNamespace(string name)
        {
            return FindElementInsideDefaultNamespace(name);
        }

        IElement IProjectElement.FindElementInsideDefaultNamespace(string name, bool isCaseSensitive)
        {
            return FindElementInsideDefaultNamespace(name, isCaseSensitive);
        }

        IElement IProjectElement.FindElementInsideNamespace(string namespaceFullName, string name)
        {
            return FindElementInsideNamespace(namespaceFullName, name);
        }

        IElement IProjectElement.FindElementInsideNamespace(string namespaceFullName, string name, bool isCaseSensitive)
        {
            return FindElementInsideNamespace(namespaceFullName, name, isCaseSensitive);
        }

        IElement IProjectElement.FindElementInsideParentNamespace(string namespaceFullName, string name)
        {
            return FindElementInsideParentNamespace(namespaceFullName, name);
        }

        IElement IProjectElement.FindElementInsideParentNamespace(string namespaceFullName, string name, bool isCaseSensitive)
        {
            return FindElementInsideParentNamespace(namespaceFullName, name, isCaseSensitive);
        }

        IElement IProjectElement.FindTypeOrNamespaceByFullName(string fullName, bool searchInAssemblies, bool cache)
        {
            return FindElementByFullName(fullName, searchInAssemblies, cache);
        }

        StringCollection IProjectElement.GetFileImportedNamespaces(ISourceFile file)
        {
            return GetFileImportedNamespaces(file as SourceFile);
        }
        StringCollection IProjectElement.GetFileImportedNamespaces(ISourceFile file, bool useFileUsingList)
        {
            return GetFileImportedNamespaces(file as SourceFile, useFileUsingList);
        }

        IElementCollection IProjectElement.GetModuleMembers(string name)
        {
            return GetModuleMembers(name);
        }

        IElementCollection IProjectElement.GetModules(string name)
        {
            return GetModules(name);
        }

        ISourceFile IProjectElement.FindDiskFile(string path)
        {
            return FindDiskFile(path);
        }

        ISourceFile IProjectElement.FindDiskFile(ISourceFile file)
        {
            return FindDiskFile(file as SourceFile);
        }

        public override int GetImageIndex()
        {
            return 135;
        }

        ISolutionElement IProjectElement.Solution
        {
            get { return Solution; }
        }

        /// <summary>
        /// Projects without a project file are allowed to use ASP imported namespaces.
        /// </summary>
        bool IProjectElement.CanUseAspImportedNamespaces
        {
            get { return !HasProjectFile; }
        }

        /// <summary>
        /// Empty array without a cache; otherwise the cache's friend assembly names.
        /// </summary>
        public string[] FriendAssemblyNames
        {
            get
            {
                if (SourceModel == null)
                    return new string[0];
                return SourceModel.FriendAssemblyNames;
            }
        }

        /// <summary>
        /// Rebuilt from ValueDefines keys after any reset; null when there are no defines.
        /// </summary>
        public string[] Defines
        {
            get
            {
                if (_Defines == null)
                    _Defines = GetDefines(_ValueDefines);
                return _Defines;
            }
        }

        /// <summary>
        /// Empties the dictionary in place and drops the cached key array.
        /// </summary>
        public void ResetDefines()
        {
            if (_ValueDefines != null)
                _ValueDefines.Clear();
            _Defines = null;
        }

        /// <summary>
        /// Passes the path to the cache's script manager; ignored for an empty path or when there
        /// is no cache or script manager.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UpdateScriptDataPriority(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            if (SourceModel == null || SourceModel.ScriptManager == null)
                return;
            SourceModel.ScriptManager.UpdatePriority(filePath);
        }

        /// <summary>
        /// Created on first access; creation also resets the cached key array.
        /// </summary>
        public Dictionary<string, object> ValueDefines
        {
            get
            {
                if (_ValueDefines == null)
                    _ValueDefines = GetValueDefines();
                return _ValueDefines;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual FilesCacheBase ParsedFilesCache
        {
            get { return null; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string FullPathPropertyValue
        {
            get { return _FullPathPropertyValue; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool NeedLoadCoreAssembly
        {
            get { return _NeedLoadCoreAssembly; }
            set { _NeedLoadCoreAssembly = value; }
        }

        IProjectSourceModelCache IProjectElement.SourceModel
        {
            get { return SourceModel; }
        }

        IElement IProjectElement.GetParent(LanguageElementType languageElementType)
        {
            return base.GetParent(languageElementType);
        }

        /// <summary>
        /// Built from GetAssemblyAttributes on each read.
        /// </summary>
        public IAttributeElementCollection Attributes
        {
            get
            {
                IEnumerable<IAttributeElement> assemblyAttributes = GetAssemblyAttributes();
                LiteAttributeElementCollection result = new LiteAttributeElementCollection();
                if (assemblyAttributes == null)
                    return result;
                foreach (IAttributeElement attribute in assemblyAttributes)
                    ((NodeList)result).Add(attribute);
                return result;
            }
        }

        /// <summary>
        /// Null without a cache; otherwise the cache's list of files for the macro name.
        /// </summary>
        public List<string> GetMacroCallFiles(string name)
        {
            if (SourceModel == null)
                return null;
            return SourceModel.GetMacroCallFiles(name);
        }

        public void RemoveFilePathsForMacroCalls(List<string> macrosCalls, string fileName)
        {
            SourceModel.RemoveFilePathsForMacroCalls(macrosCalls, fileName);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void WriteProjectMacros()
        {
            SourceModel.WriteProjectMacros();
        }

        /// <summary>
        /// Reads macro calls first, then merges the stored macro values into ValueDefines.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ReadPreprocessorInfo()
        {
            SourceModel.ReadMacrosCalls();
            SetDefinesCore(SourceModel.ReadProjectMacrosWithValues());
        }

        /// <summary>
        /// The stored list is upper-cased but the argument is not, so callers must pass the GUID in
        /// upper case, as every caller in this class does.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ContainsProjectTypeGuid(string projectTypeGuid)
        {
            if (string.IsNullOrEmpty(projectTypeGuid))
                return false;
            string projectTypeGuids = ProjectTypeGuids;
            if (string.IsNullOrEmpty(projectTypeGuids))
                return false;
            projectTypeGuids = projectTypeGuids.ToUpper();
            return projectTypeGuids.Contains(projectTypeGuid);
        }

        string IProjectElement.FilePath
        {
            get { return base.FilePath; }
        }
    }
}
