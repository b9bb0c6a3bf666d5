/*
 * A single shared registry of the solution's assembly references, mapping each stored reference to
 * the set of projects that use it, so equal references from different projects resolve to one
 * instance. Newly stored references are passed to the parser's worker thread, and the metadata
 * models created for them are kept in a list and, by a cookie made from the assembly name, in a
 * lookup. The class also resolves assembly file paths, memoizes core and VB runtime library paths
 * per framework version, and builds hashed cache file paths under system or solution storage. The
 * reference table is only touched under lock(this), and Clear closes all scopes, strings and model
 * caches together.
 */
#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using DevExpress.CodeRush.Common;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser.Resolving;
using DevExpress.ZenmeRix.AssemblyResolver;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.Collections;
using DevExpress.CodeRush.Diagnostics.Parser;
using DevExpress.ZenmeRix.IO;
#endregion

namespace DevExpress.CodeRush.StructuralParser {
  public class AssemblyReferenceManager : IRemovableDataHolder {
    #region Constants
    const string STR_AssemblyCache = "AssemblyCache";
    const string STR_Cache = "cache";
    #endregion

    #region Static
    static AssemblyReferenceManager _Instance;
    static object _InstanceLock = new object();

    [EditorBrowsable(EditorBrowsableState.Never)]
    public delegate void AssemblyLoadedCallback(string assemblyName);

    #endregion

    #region Fields     
    /// <summary>
    /// Keys are the stored AssemblyReference instances; each value is a Hashtable used as a set of
    /// ProjectElement, with each project stored as both key and value.
    /// </summary>
    Hashtable _AssemblyReferences;
    GlobalStringStorage _Strings;
    /// <summary>
    /// Every model created, in creation order, so CloseFileSystem, GetTypeManagers and
    /// RemoveUnusedData reach all of them.
    /// </summary>
    List<MetaDataAssemblyModel> _AssemblyModels;
	/// <summary>
	/// Holds only the first model created for a cookie; later models with the same cookie stay in
	/// the list but are not found by GetAssemblyModel.
	/// </summary>
	Dictionary<int, MetaDataAssemblyModel> _AssemblyModelsCache;
    /// <summary>
    /// When false, Clear does nothing and RemoveProject keeps a reference even after its last
    /// project is removed.
    /// </summary>
    bool _CanClear = true;
    Dictionary<FrameworkVersion, string> _CoreAssemblyPaths;
    Dictionary<FrameworkVersion, string> _VBRuntimeAssemblyPaths;
    SolutionElement _Solution;
    #endregion

    /// <summary>
    /// Private, so the only instance is the one created through Instance.
    /// </summary>
    AssemblyReferenceManager() {
      _AssemblyReferences = DictionaryFactory.CreateAdaptiveHash();
      _AssemblyModels = new List<MetaDataAssemblyModel>();
			_AssemblyModelsCache = new Dictionary<int, MetaDataAssemblyModel>();
        _Strings = new GlobalStringStorage();
      _CoreAssemblyPaths = new Dictionary<FrameworkVersion, string>();
      _VBRuntimeAssemblyPaths = new Dictionary<FrameworkVersion, string>();
      LiteMetaDataElementRegistry.RegisterLiteMetaDataElements();
    }

    #region Methods - Non Public

    void AddProject(Hashtable projects, ProjectElement project) {
      if (projects == null || project == null)
        return;
      // Duplicate projects are ignored, keeping the set semantics.
      if (projects.ContainsKey(project))
        return;
      projects.Add(project, project);
    }

    void AddProject(AssemblyReference assembly, ProjectElement project) {
      if(assembly == null || project == null)
        return;
      // The Hashtable indexer gives null for an assembly not in the table, and the other overload
      // then returns without adding anything.
      Hashtable projects = _AssemblyReferences[assembly] as Hashtable;
      AddProject(projects, project);
    }
    void RemoveProject(AssemblyReference assembly, ProjectElement project) {
      if (assembly == null || project == null)
        return;
      Hashtable projects = _AssemblyReferences[assembly] as Hashtable;
      projects.Remove(project);
      // A reference leaves the table only once no project uses it.
      if(projects.Count == 0 && _CanClear)
        _AssemblyReferences.Remove(assembly);
    }

    AssemblyReferenceCollection GetAssemblies() {
      // Copies the keys into a new collection, so callers iterate a snapshot while the table may
      // change.
      AssemblyReferenceCollection result = new AssemblyReferenceCollection();
      IDictionaryEnumerator en = _AssemblyReferences.GetEnumerator();
      while (en.MoveNext()) {
        AssemblyReference asm = en.Key as AssemblyReference;
        if (asm != null)
          result.Add(asm);
      }
      return result;
    }
    void InvalidateAssemblies() {
      IDictionaryEnumerator enumerator = _AssemblyReferences.GetEnumerator();
      while (enumerator.MoveNext()) {
        AssemblyReference reference = enumerator.Key as AssemblyReference;
        if (reference != null)
          reference.InvalidateAssembly();
      }
    }
    #region Cache

    string GetSystemCacheFolder() {
      string cachePath = ZenmeRixPaths.GetInstance().CacheStorageRoot;
      if (!string.IsNullOrEmpty(cachePath))
        return cachePath;
      return ZenmeRixPaths.GetInstance().UserPath;
    }

    string GetSolutionCacheFolder(SolutionElement solution) {
      if (solution == null)
        return string.Empty;
      string baseSolutionPath = solution.GetStorageBasePath();
      if (string.IsNullOrEmpty(baseSolutionPath))
        return string.Empty;
      return Path.Combine(baseSolutionPath, STR_AssemblyCache);
    }
    void ClearSystemCache() {
      string cacheFolder = GetSystemCacheFolder();
      DeleteFolder(cacheFolder);
    }
    void ClearSolutionCache(SolutionElement solution) {
      string cacheFolder = GetSolutionCacheFolder(solution);
      DeleteFolder(cacheFolder);
    }
    void DeleteFolder(string folder) {
      if (string.IsNullOrEmpty(folder))
        return;
      if (!Directory.Exists(folder))
        return;
      // Any exception from the delete is swallowed, so a failed delete does not reach the caller.
      try {
        Directory.Delete(folder);
      } catch {
      }
    }
    string GetFileNameByHash(string[] hashedFileNames, string fileNameToSearch) {
      if (hashedFileNames == null ||
        hashedFileNames.Length == 0 ||
        string.IsNullOrEmpty(fileNameToSearch))
        return string.Empty;
      // GetHashedFileName gives 8 lowercase hex characters, two per byte of the 4-byte hash; the
      // match ignores case and returns the name as listed in the folder.
      string hashedFileName = CacheUtils.GetHashedFileName(fileNameToSearch);
      for (int i = 0; i < hashedFileNames.Length; i++)
        if (string.Compare(hashedFileNames[i], hashedFileName, true) == 0)
          return hashedFileNames[i];
      return string.Empty;
    }
    string[] EnumerateFileNames(string folderName) {
      if (string.IsNullOrEmpty(folderName))
        return null;
      // Directory.GetFiles throws DirectoryNotFoundException when the folder does not exist.
      string[] files = Directory.GetFiles(folderName);
      string[] result = new string[files.Length];
      for (int i = 0; i < files.Length; i++)
        result[i] = Path.GetFileNameWithoutExtension(files[i]);
      return result;
    }
    string FindFileInFolder(string folderName, string fileName) {
      string[] fileNames = EnumerateFileNames(folderName);
      if (fileNames == null)
        return string.Empty;
      string hashedFileName = GetFileNameByHash(fileNames, fileName);
      if (string.IsNullOrEmpty(hashedFileName))
        return string.Empty;
      // The returned path always carries the .cache extension, whatever extension the matched file
      // had.
      string realFileName = hashedFileName + "." + STR_Cache;
      return Path.Combine(folderName, realFileName);
    }
    #endregion

    #endregion

    #region Methods - Public

    #region Code Model Cookie
    internal int GetAssemblyModelCookie(AssemblyModelBase model) {
      if (model == null)
        return -1;
      AssemblyReference assembly = model.Assembly;
      if (assembly == null)
        return -1;
      // Taken from the assembly's Name, so models of references with the same name share one
      // cookie.
      return GetAssemblyModelCookie(((BaseElement)assembly).Name);
    }

    internal int GetAssemblyModelCookie(string name) {
      if (name == null)
        return -1;
      // Names equal under invariant-culture comparison give the same cookie; -1 stands for a null
      // name or model and is checked by CreateAssemblyModel.
      return StringComparer.InvariantCulture.GetHashCode(name);
    }

    internal AssemblyModelBase GetAssemblyModel(int code) {
      if (_AssemblyModelsCache == null)
        return null;
			MetaDataAssemblyModel result;
			if (_AssemblyModelsCache.TryGetValue(code, out result))
				return result;
      return null;
    } 
    #endregion

    public AssemblyModelBase CreateAssemblyModel(AssemblyReference reference) {
      if (reference == null)
        return null;
      MetaDataAssemblyModel model = new MetaDataAssemblyModel(reference);
      _AssemblyModels.Add(model);

      int cookie = GetAssemblyModelCookie(model);
      if (cookie == -1)
        return model;

      // On a cookie clash the earlier model stays cached, and the new one is only listed and
      // returned.
      if (!_AssemblyModelsCache.ContainsKey(cookie))
        _AssemblyModelsCache.Add(cookie, model);

      return model;
    }

    public string GetCoreAssemblyPath() {
      return GetCoreAssemblyPath(FrameworkVersion.Undefined);
    }
    public string GetCoreAssemblyPath(FrameworkVersion frameworkVersion) {
      // The lock guards the memo dictionary; the fallback path is stored too, even when empty, so
      // the FrameworkHelper lookup runs once per version.
      lock (this) {
        if (_CoreAssemblyPaths.ContainsKey(frameworkVersion))
          return _CoreAssemblyPaths[frameworkVersion];
        string mscorlibAssemblyPath = FrameworkHelper.GetMSCorLibPath(frameworkVersion);
        if (string.IsNullOrEmpty(mscorlibAssemblyPath))
          mscorlibAssemblyPath = FrameworkHelper.GetActiveMSCorLibPath();
        _CoreAssemblyPaths.Add(frameworkVersion, mscorlibAssemblyPath);
        return mscorlibAssemblyPath;
      }
    }
    public string GetVBRuntimeAssemblyPath() {
      return GetVBRuntimeAssemblyPath(FrameworkVersion.Undefined);
    }
    public string GetVBRuntimeAssemblyPath(FrameworkVersion frameworkVersion) {
      lock (this) {
        if (_VBRuntimeAssemblyPaths.ContainsKey(frameworkVersion))
          return _VBRuntimeAssemblyPaths[frameworkVersion];
        string vbAssemblyPath = FrameworkHelper.GetVBRuntimeLibPath(frameworkVersion);
        // Falls back to the parameterless lookup, and the result is memoized per version as for
        // the core library.
        if (string.IsNullOrEmpty(vbAssemblyPath))
          vbAssemblyPath = FrameworkHelper.GetVBRuntimeLibPath();
        _VBRuntimeAssemblyPaths.Add(frameworkVersion, vbAssemblyPath);
        return vbAssemblyPath;
      }
    }
    public string GetAssemblyPath(string assemblyName) {
      if (assemblyName == null || assemblyName.Length == 0)
        return null;
      return FrameworkHelper.GetAssemblyPath(assemblyName);
    }
    public AssemblyReference FindAssemblyReference(AssemblyReference assembly) {
      lock (this) {
        // A linear scan that compares identity first and then IsEqual, so an equal but distinct
        // instance resolves to the stored one. Monitor locks are re-entrant, so
        // AddAssemblyReference can call this while already holding the lock.
        IDictionaryEnumerator en = _AssemblyReferences.GetEnumerator();
        while (en.MoveNext()) {
          AssemblyReference asm = en.Key as AssemblyReference;
          if (asm != null) {
            if (asm == assembly)
              return asm;
            if (asm.IsEqual(assembly))
              return asm;
          }
        }
        return null;
      }
    }
    
    public AssemblyReference FindAssemblyReference(string path) {
      lock (this) {
        foreach (AssemblyReference reference in _AssemblyReferences.Keys) {
          try {
            string refPath = reference.LocalPath;
            // The comparison ignores case; a reference whose LocalPath throws is logged and
            // skipped rather than ending the search.
            if (string.Compare(refPath, path, true) == 0)
              return reference;
          } catch (Exception e) {
            Log.SendException(e);
          }
        }
        return null;
      }
    }
    public AssemblyReference AddAssemblyReference(ProjectElement project, AssemblyReference assembly) {
      return AddAssemblyReference(project, assembly, ScopeOptions.None);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public AssemblyReference AddAssemblyReference(ProjectElement project, AssemblyReference assembly, ScopeOptions options) {
      lock (this) {
        if (assembly == null)
          return null;
        // If an equal reference is already stored, that instance is returned and the argument is
        // not stored.
        AssemblyReference added = FindAssemblyReference(assembly);
        if (added == null) {
          added = assembly;
          // Only a newly stored reference gets an empty project set, the parent from
          // SetParentSolution and the call to ParseWorkerThread, so options matter only on the
          // first add.
          _AssemblyReferences.Add(added, DictionaryFactory.CreateAdaptiveHash());
          added.SetParent(_Solution);
          StructuralParser.ParseWorkerThread.Instance.AddReference(added, options);
        }
        // A project's solution overrides that parent, and this runs on every call, not just the
        // first.
        if (project != null && project.Solution != null) {
          SolutionElement solution = project.Solution as SolutionElement;
          added.SetParent(solution);
        }
        AddProject(added, project);
        return added;
      }
    }

    public void RemoveAssemblyReference(ProjectElement project, AssemblyReference assembly) {
      lock (this) {
        // Resolving first lets callers pass an equal instance; an unknown assembly gives null, and
        // RemoveProject then returns without change.
        AssemblyReference added = FindAssemblyReference(assembly);
        RemoveProject(added, project);
      }
    }

    public AssemblyReference GetAssemblyReference(string path) {
      lock (this) {
        AssemblyReference result = FindAssemblyReference(path);
        if (result != null)
          return result;
        // A reference created here has no project, so RemoveAssemblyReference never drops it and
        // it stays until Clear.
        result = new AssemblyReference(path);
        AddAssemblyReference(null, result);
        return result;
      }
    }

    public void Rebuild() {
      lock (this) {
        // Keeps every reference but invalidates their assemblies and drops the stored strings.
        InvalidateAssemblies();
        _Strings.ClearStrings();
      }
    }
    public void Clear() {
      lock (this) {
        if (!_CanClear)
          return;
        // Scopes are closed before the table is emptied, then strings, then each model's cache
        // manager.
        ScopeManager.CloseAll(true);
        _AssemblyReferences.Clear();
          _Strings.ClearStrings();
        CloseFileSystem();
      }
    }
    void CloseFileSystem() {
      if (_AssemblyModels == null)
        return;
      for (int i = 0; i < _AssemblyModels.Count; i++)
        _AssemblyModels[i].CacheManager.Close();
      _AssemblyModels.Clear();
			// Clearing the cookie lookup together with the list stops GetAssemblyModel from
			// returning closed models.
			_AssemblyModelsCache.Clear();
    }
    public void SaveAssembly(SolutionElement solution, AssemblyReference reference) {
      if (reference == null)
        return;
      string assemblyPath = GetAssemblyPath(reference);
      if (string.IsNullOrEmpty(assemblyPath))
        return;

      // Returns without writing when no cache folder applies, as for a non-system assembly with no
      // solution.
      string fileName = GetAssemblyCachePath(solution, assemblyPath);
      if (string.IsNullOrEmpty(fileName))
        return;
      FileUtilities.CreateDirectoryIfNecessary(fileName);
            
      // Only MetaDataAssemblyModel instances are written, and the directory has already been
      // created before this check.
      MetaDataAssemblyModel model = reference.AssemblyModel as MetaDataAssemblyModel;
      if (model == null)
        return;

      model.Write(fileName);
    }
    public List<TypeMembersManager> GetTypeManagers() {
      List<TypeMembersManager> result = new List<TypeMembersManager>();
      if (_AssemblyModels != null)
        for (int i = 0; i < _AssemblyModels.Count; i++) {
          MetaDataAssemblyModel model = _AssemblyModels[i];
          if (model != null && model.MembersManager != null)
            result.Add(model.MembersManager);
        }
      return result;
    }
    public string GetAssemblyPath(AssemblyReference reference) {
      if (reference == null)
        return string.Empty;
      // Order of resolution: a non-empty full name goes to ScopeManager and its answer is returned
      // as is. After that come an explicit FilePath, then empty when FromVS is set, then a
      // framework lookup by name, then a search of the assembly folders.
      if (reference.HasFullName) {
        string referenceName = reference.FullName;
        if (!string.IsNullOrEmpty(referenceName))
          return ScopeManager.GetAssemblyPath(referenceName, new DevExpress.CodeRush.StructuralParser.Resolving.ResolvingContext(reference));
      }
      if (!string.IsNullOrEmpty(reference.FilePath))
        return reference.FilePath;
      if (reference.FromVS)
        return string.Empty;

      string assemblyPath = FrameworkHelper.GetAssemblyPath(reference.Name);
      if (!string.IsNullOrEmpty(assemblyPath))
        return assemblyPath;

      string[] assemblyPaths = FrameworkHelper.GetAssemblyFoldersPaths();

      return FrameworkHelper.GetAssemblyPath(reference.Name, assemblyPaths);
    }
    public void SetParentSolution(SolutionElement solution) {
      _Solution = solution;
    }
    public IElement FindElementByFullName(string assemblyPath, string fullName, bool caseSensitive) {
      if (string.IsNullOrEmpty(assemblyPath) || string.IsNullOrEmpty(fullName))
        return null;
      // GetAssemblyReference creates and registers a reference for an unknown path, so a lookup
      // can add to the table.
      AssemblyReference assembly = GetAssemblyReference(assemblyPath);
      if (assembly == null)
        return null;
      return assembly.FindElementByFullName(fullName, true, caseSensitive);
    }
    public void LoadAllAssemblies() {
      // Assemblies returns a snapshot taken under the lock, so loading runs without holding it.
      AssemblyReferenceCollection assemblies = Assemblies;
      if (assemblies != null && assemblies.Count > 0) {
        foreach (AssemblyReference asm in assemblies) {
          AssemblyModelBase asmModel = asm.AssemblyModel;
          if (asmModel != null)
            asmModel.LoadIfNeeded();
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void LoadAllAssembliesWithCallback(AssemblyLoadedCallback loadCallback) {
      AssemblyReferenceCollection assemblies = Assemblies;
      if (assemblies != null && assemblies.Count > 0) {
        foreach (AssemblyReference asm in assemblies) {
          AssemblyModelBase asmModel = asm.AssemblyModel;
          if (asmModel != null) {
            asmModel.LoadIfNeeded();
            if (loadCallback != null) {
              string assemblyName = ((BaseElement)asm).Name;
              // The callback gets the name, else the full file path, else "Unknown assembly" when
              // there is no path or FileInfo throws; references without a model get no callback.
              if(string.IsNullOrEmpty(assemblyName)) {
                if (!string.IsNullOrEmpty(asm.FilePath)) {
                  try {
                    assemblyName = new FileInfo(asm.FilePath).FullName;
                  } catch {
                    assemblyName = "Unknown assembly";
                  }
                } else
                  assemblyName = "Unknown assembly";
              }
              loadCallback(assemblyName);
            }
          }
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void LoadAllAssemblies(ScopeOptions options) {
      AssemblyReferenceCollection assemblies = Assemblies;
      if (assemblies != null && assemblies.Count > 0) {
        foreach (AssemblyReference asm in assemblies) {
          AssemblyModelBase asmModel = asm.AssemblyModel;
          if (asmModel != null)
            asmModel.LoadIfNeeded(options);
        }
      }
    }
    public string GetAssemblyCachePath(SolutionElement solution, string assemblyPath) {
      string cacheFolder = null;
      // System assemblies are cached under the shared system folder and all others under the
      // solution's storage path, each in an AssemblyCache subfolder. The file name is the hashed
      // assembly path with no extension, and null means no folder applies.
      if (AssemblyReferenceInfo.IsSystemAssembly(assemblyPath))
        cacheFolder = GetSystemCacheFolder();
      else if (solution != null)
        cacheFolder = solution.GetStorageBasePath();
      if (string.IsNullOrEmpty(cacheFolder))
        return null;
      string assemblyCacheFolder = Path.Combine(cacheFolder, STR_AssemblyCache);
      string hashedFileName = CacheUtils.GetHashedFileName(assemblyPath);

      string result = Path.Combine(assemblyCacheFolder, hashedFileName);

      return result;
    }
    #endregion

    #region Properties
    public AssemblyReferenceCollection Assemblies {
      get {
        lock (this) {
          return GetAssemblies();
        }
      }
    }
    public GlobalStringStorage Stings { get { return _Strings; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool CanClear { get { return _CanClear; } set { _CanClear = value; } }
    public static AssemblyReferenceManager Instance {
      get {
        // Double-checked locking: only early callers take the lock, and the inner check stops two
        // threads from both creating an instance.
        if (_Instance == null) {
          lock (_InstanceLock) {
            if (_Instance == null)
              _Instance = new AssemblyReferenceManager();
            return _Instance;
          }
        } else
          return _Instance;
      }
    }
    #endregion

    #region IRemovableDataHolder Members

    public void RemoveUnusedData() {
      RemoveUnusedData(false);
    }

    public void RemoveUnusedData(bool skipTimeCheck) {
      if (_AssemblyModels != null) {
        // One UTC tick value is shared by all models in the pass. With skipTimeCheck, each model
        // releases its data without the CanReleaseData check and RemoveUnusedData is skipped;
        // otherwise each model is asked with that time and RemoveUnusedData always runs.
        long now = DateTime.UtcNow.Ticks;
        for (int i = 0; i < _AssemblyModels.Count; i++) {
          MetaDataAssemblyModel model = _AssemblyModels[i];
          if (model != null) {
            if (skipTimeCheck || model.CanReleaseData(now, null))
              model.ReleaseUnusedData(null);
            if(!skipTimeCheck)
              model.RemoveUnusedData();
          }
        }
      }
    }
    #endregion
  }
}
