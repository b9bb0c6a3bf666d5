/*
 * Keeps the settings of one named page in a storage object, XML by default and replaceable through
 * SetStorageObject, and sends every typed read, write, delete and section call straight to it.
 * Besides this root it holds child storages in Folders, a table keyed by folder name whose values
 * are tables keyed by language ID. LanguageID and FolderName pick which child is active, and a
 * missing child is created with the page name extended by "_" and the folder. LoadSubFolders
 * flushes and drops all children, then rebuilds them from settings files whose names start with
 * the page name. UpdateStorage, which Dispose also runs, writes the root and every child, while
 * serialized objects go to separate files in a directory named after the page, with a language
 * suffix.
 */
namespace DevExpress.CodeRush.Core {
  using DevExpress.CodeRush.Common;
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Xml;
  using System.Drawing;
  using DevExpress.ZenmeRix.IO;
  using System.Collections.Generic;
  using System.IO;
  using System.Text.RegularExpressions;
  using DevExpress.ZenmeRix.Collections;
  using DevExpress.CodeRush.Diagnostics.Core;

  public partial class DecoupledStorage : DisposableObject, IDecoupledStorage {
    /// <summary>
    /// Joins a page name to a folder name and nested folder levels to each other, so page
    /// "Templates" with folder "A_B" is stored as "Templates_A_B".
    /// </summary>
    const string STR_FolderNameSeparator = "_";
    /// <summary>
    /// Matches any one of ? &amp; " * &lt; &gt; | %; FilterInvalidFileNames drops every found path
    /// that contains one.
    /// </summary>
    const string STR_InvalidChars = @"[\?&""\*\<\>\|%]";

    private IStorageObject _StorageObject;
    /// <summary>
    /// The child chosen by LanguageID and FolderName, or this instance itself when both are empty;
    /// between the flush and the reselect in LoadSubFolders it is a blank instance.
    /// </summary>
    private DecoupledStorage _ActiveStorage;
    /// <summary>
    /// Folder name -&gt; (language ID -&gt; child DecoupledStorage); the empty folder name holds
    /// the children of the root that differ only by language.
    /// </summary>
    private Hashtable _Folders;
    /// <summary>
    /// Set by Create and copied to children; when set, every path is resolved under it instead of
    /// the shared settings read and write locations.
    /// </summary>
    private string _BaseFolder = string.Empty;
    /// <summary>
    /// Path-like page name such as "Editor\Templates"; the part before the last separator is the
    /// Category and the rest names the file.
    /// </summary>
    private string _PageName = string.Empty;
    /// <summary>
    /// Set only on children, from GetExtension of their language, and read by MakeReadPath through
    /// ActiveStorage.
    /// </summary>
    private string _LanguageExtension = string.Empty;
    private string _LanguageID = string.Empty;
    private string _FolderName = string.Empty;
    /// <summary>
    /// Governs the checks in IniFile, ReadXmlNode and WriteXmlNode; setting it does not replace the
    /// storage object that already exists.
    /// </summary>
    private StorageObjectType _StorageObjectType = StorageObjectType.XML;
    private bool _SuppressErrorDialog;

    /// <summary>
    /// Used by Create and for child storages, whose page name, language and base folder are filled
    /// in by the caller afterwards.
    /// </summary>
    private DecoupledStorage() {
      SetStorageObject();
    }

    public DecoupledStorage(string pageName) {
      if(pageName == null)
        throw new ArgumentNullException("pageName"); 
      _PageName = pageName;
      SetStorageObject();
    }

    public DecoupledStorage(Type pageType) {
      if(pageType == null)
        throw new ArgumentNullException("page");
      OptionsPageType optionsPageType = new OptionsPageType(pageType);
      // Only types registered with CodeRush.Options are accepted; an unregistered type throws
      // OptionsPageException before any field is set.
      if(!CodeRush.Options.IsRegistered(pageType))
        throw new OptionsPageException("DecoupleStorage: " + pageType.FullName + " is not a registered CodeRush options page.");
      // The full name joins with '\'; the storage's category and file are found by the directory separator.
      _PageName = CodeRush.Options.GetFullName(pageType).Replace('\\', Path.DirectorySeparatorChar);
      SetStorageObject();
    }

    public DecoupledStorage(string category, string pageName) {
      if(category == null)
        throw new ArgumentNullException("category");
      if(pageName == null)
        throw new ArgumentNullException("pageName");
      // A category joins its levels with '\' ("Editor\Refactoring"), as a page's full name does.
      _PageName = Path.Combine(category.Replace('\\', Path.DirectorySeparatorChar), pageName);
      SetStorageObject();
    }

    /// <summary>
    /// page must not be null, because GetType runs before the null check in the Type constructor.
    /// </summary>
    public DecoupledStorage(OptionsPage page) : this(page.GetType()) { }

    /// <summary>
    /// Picks the backend from _StorageObjectType as it stands at the call; the constructors run
    /// this before any caller can set that property, so they get the XML object.
    /// </summary>
    private void SetStorageObject() {
      IStorageObject storageObject;
      switch (_StorageObjectType) {
        case StorageObjectType.INI:
          storageObject = new IniFileStorageObject(this);
          break;
        case StorageObjectType.XML:
          storageObject = new XmlFileStorageObject(this);
          break;
        default:
          storageObject = new XmlFileStorageObject(this);
          break;

      }
      SetStorageObject(storageObject);
    }

    /// <summary>
    /// Replaces the backend outright; Folders and the active child are left as they are.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void SetStorageObject(IStorageObject storageObject) {
      _StorageObject = storageObject;
    }

    /// <summary>
    /// Flushes the root and all children; a failure is logged instead of thrown, so a write error
    /// does not escape Dispose.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        UpdateStorage();
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
    }

    internal string GetExtension(string languageID) {
      return _StorageObject.GetExtension(languageID);
    }

    /// <summary>
    /// Asks a fresh IniFileStorageObject for the language's extension, whatever StorageObjectType
    /// is, and turns the default extension into an empty string, so a language with no extension of
    /// its own adds no suffix to serialized file names.
    /// </summary>
    private string GetExtensionSerialized(string languageID) 
    {
      IniFileStorageObject storageObject = new IniFileStorageObject(this);
      string fileExtension = storageObject.GetExtension(languageID);
      if (fileExtension == storageObject.DefaultExtension)
        return string.Empty;
      else
        return fileExtension;
    }
    
    /// <summary>
    /// Puts languageExt between the name and the extension, first removing it if the name already
    /// ends with it: with ".CSharp", both "Tpl.bin" and "Tpl.CSharp.bin" become "Tpl.CSharp.bin". A
    /// null or empty extension leaves the name unchanged.
    /// </summary>
    private static string GetFileNameWithLanguageID(string fileName, string languageExt) {
      string fileNameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(fileName);
      string ext = System.IO.Path.GetExtension(fileName);
      string commonLanguageExt = languageExt ?? string.Empty;
      if (fileNameWithoutExt.EndsWith(commonLanguageExt))
        fileNameWithoutExt = fileNameWithoutExt.Substring(0, fileNameWithoutExt.Length - commonLanguageExt.Length);
      return fileNameWithoutExt + commonLanguageExt + ext;
    }
    
    /// <summary>
    /// Page name "Editor\Templates" with folder "A_B" gives "Editor\Templates_A_B"; with no folder
    /// the result is the page name alone.
    /// </summary>
    internal string GetFullPageName() {
      if (String.IsNullOrEmpty(_FolderName))
        return _PageName;
      return _PageName + STR_FolderNameSeparator + _FolderName;
    }

    /// <summary>
    /// Treats the full page name as a directory holding fileName, so "Data.bin" becomes
    /// Editor\Templates\Data.bin, under the base folder or, without one, under the shared settings
    /// read path.
    /// </summary>
    private string GetReadPathFromFileName(string fileName) {
      string filePath = Path.Combine(GetFullPageName(), fileName);
      if(!string.IsNullOrEmpty(_BaseFolder))
        return Path.Combine(_BaseFolder, filePath);
      return ZenmeRixPaths.GetInstance().GetSettingsReadPath(filePath);
    }

    internal string GetWritePath() {
      return GetWritePath(LanguageID);
    }

    /// <summary>
    /// Unlike the FromFileName helpers, this names the settings file itself: the full page name
    /// plus the storage object's extension for the language, which the storage object resolves when
    /// there is no base folder.
    /// </summary>
    private string GetWritePath(string languageID) {
      string fileName = GetFullPageName() + GetExtension(languageID);
      if(!string.IsNullOrEmpty(_BaseFolder))
        return Path.Combine(_BaseFolder, fileName);
      return _StorageObject.GetSettingsWritePath(fileName);
    }

    /// <summary>
    /// Same layout as GetReadPathFromFileName, but without a base folder the path resolves under
    /// the shared settings write path.
    /// </summary>
    private string GetWritePathFromFileName(string fileName) {
      string filePath = Path.Combine(GetFullPageName(), fileName);
      if(!string.IsNullOrEmpty(_BaseFolder))
        return Path.Combine(_BaseFolder, filePath);
      return ZenmeRixPaths.GetInstance().GetSettingsWritePath(filePath);
    }

    /// <summary>
    /// The first value stored under a key is kept and later ones are ignored, so GetSubFolders
    /// lists each folder once.
    /// </summary>
    private void AddUniqueFolder(Hashtable table, object key, object value) {
      if (table == null)
        return;
      if (table.ContainsKey(key))
        return;
      table.Add(key, value);
    }

    private static void AppendStringCollection(List<string> first, List<string> second) {
      if (first == null || second == null)
        return;
      for(int i = 0; i < second.Count; i++)
        first.Add(second[i]);
    }

    /// <summary>
    /// Deletes every child in one language table; values that are not DecoupledStorage instances
    /// are skipped.
    /// </summary>
    private void DeleteFolderFiles(Hashtable folder) {
      if (folder == null)
        return;
      foreach (DictionaryEntry item in folder) {
        DecoupledStorage storage = item.Value as DecoupledStorage;
        if(storage != null)
          DeleteStorage(storage);
      }
    }

    /// <summary>
    /// Used by DeleteAll; each storage in the table is deleted through this instance's storage
    /// object.
    /// </summary>
    private void DeleteFolder(Hashtable folder) {
      if (folder == null)
        return;
      foreach (DecoupledStorage storage in folder.Values) {
        DeleteStorage(storage);
      }
    }

    /// <summary>
    /// Deletes the files of each collected folder and removes it from Folders, skipping keys that
    /// are no longer present. The removal runs over the separate deletedFolders table because a
    /// Hashtable cannot be changed while FillDeletedFolders enumerates it.
    /// </summary>
    private void DeleteFolders(Hashtable deletedFolders) {
      if (deletedFolders == null || Folders.Count == 0)
        return;
      foreach (DictionaryEntry item in deletedFolders) {
        if (Folders.ContainsKey(item.Key)) {
          DeleteFolderFiles(item.Value as Hashtable);
          Folders.Remove(item.Key);
        }
      }
    }

    /// <summary>
    /// Collects the folder and every folder whose name starts with parentFolder followed by "_", so
    /// deleting "A" also takes "A_B" but not "AB".
    /// </summary>
    private void FillDeletedFolders(string parentFolder, Hashtable deletedFolders) {
      if (deletedFolders == null)
        return;
      foreach (DictionaryEntry item in Folders) {
        string currentFolder = (string)item.Key;
        if (IsInFolder(currentFolder, parentFolder))
          deletedFolders.Add(currentFolder, item.Value);
      }
    }

    /// <summary>
    /// Lists this page's settings files: files in FileName's directory whose names start with
    /// FileName's name minus its extension, plus files with the same pattern from the install
    /// settings path that have no case-insensitive namesake yet. Names with invalid characters are
    /// then dropped and the storage object narrows the list. With FileName ...\Editor\Templates.xml
    /// the pattern is "Templates*", which also matches folder files such as Templates_A.xml.
    /// Returns null when FileName has no directory or reading it throws.
    /// </summary>
    private string[] GetAvailableFiles() {
      string path;
      try {
        path = Path.GetDirectoryName(FileName);
        if (String.IsNullOrEmpty(path))
          return null;
      }
      catch (Exception e) {
        Log.Send("DecoupledStorage: Get available files. FileName = {0}", FileName);
        Log.SendException(e);
        return null;
      }
      string pageNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(FileName);
      string searchPattern = String.Format("{0}*", pageNameWithoutExtension);
      string[] allFiles;
      if (Directory.Exists(path))
        allFiles = Directory.GetFiles(path, searchPattern);
      else allFiles = new string[] {};

      List<string> resultFiles = new List<string>();
      resultFiles.AddRange(allFiles);
      ZenmeRixPaths zenmeRixPaths = ZenmeRixPaths.GetInstance();

      string installPath = zenmeRixPaths.SettingsInstallPath;

      List<string> resultCollection = GetNewSettingsFilesFromFolder(resultFiles, searchPattern, _PageName, installPath);
      AppendStringCollection(resultFiles, resultCollection);
      List<string> newResultFiles = FilterInvalidFileNames(resultFiles);
      _StorageObject.FilterFiles(newResultFiles);
      return newResultFiles.ToArray();
    }

    /// <summary>
    /// Drops null or empty entries and any path containing a character matched by STR_InvalidChars;
    /// the check covers the whole path, not just the file name.
    /// </summary>
    private List<string> FilterInvalidFileNames(List<string> allFiles) {
      List<string> files = new List<string>();
      Regex regex = new Regex(STR_InvalidChars);

      foreach (string fileName in allFiles) {
        if (string.IsNullOrEmpty(fileName))
          continue;
        Match match = regex.Match(fileName);
        if (match == null || !match.Success)
          files.Add(fileName);
      }
      return files;
    }

    /// <summary>
    /// Text before the first "_": "B_C" gives "B", a name without a separator comes back whole, and
    /// null or empty gives an empty string.
    /// </summary>
    private string GetFolderFirstLevelName(string folder) {
      if (folder == null || folder.Length == 0)
        return string.Empty;
      int index = folder.IndexOf(STR_FolderNameSeparator);
      if (index < 0)
        return folder;
      return folder.Substring(0, index);
    }

    /// <summary>
    /// Takes what follows the first "_" in the file name minus its extension and trims the
    /// surrounding underscores: "C:\s\Templates_A_B.xml" gives "A_B", and "Templates.xml" gives an
    /// empty string, the root folder.
    /// </summary>
    private string GetFolderNameFromFile(string fileName) {
      if (string.IsNullOrEmpty(fileName))
        return string.Empty;
      string strippedFileName = Path.GetFileNameWithoutExtension(fileName);
      int index = strippedFileName.IndexOf(STR_FolderNameSeparator);
      if (index < 0)
        return string.Empty;
      string folder = strippedFileName.Substring(index);
      return folder.Trim(new char[] { '_' });
    }

    /// <summary>
    /// Returns the file's extension, or an empty string when it is the storage object's default
    /// extension.
    /// </summary>
    private string GetLanguageFromFile(string fileName) {
      string ext = Path.GetExtension(fileName);
      if (ext == _StorageObject.DefaultExtension)
        return string.Empty;
      return ext;
    }

    /// <summary>
    /// Searches the install path under the directory part of baseName ("Editor" for
    /// "Editor\Templates", or the whole name when it has no separator). It returns the matching
    /// files whose names are not already in resultFiles, compared case-insensitively.
    /// </summary>
    private List<string> GetNewSettingsFilesFromFolder(List<string> resultFiles, string searchPattern, string baseName, string path) {
      string vsRelativePath = baseName;
      int index = vsRelativePath.LastIndexOf(Path.DirectorySeparatorChar);
      if (index >= 0)
        vsRelativePath = vsRelativePath.Substring(0, index);

      List<string> newCollection = new List<string>();
      string fullPath = Path.Combine(path, vsRelativePath);
      if (!Directory.Exists(fullPath))
        return newCollection;
      string[] paths = Directory.GetFiles(fullPath, searchPattern);
      for (int i = 0; i < paths.Length; i++) {
        string temp = Path.GetFileName(paths[i]);
        bool found = false;
        for (int k = 0; k < resultFiles.Count; k++) {
          string temp2 = Path.GetFileName(resultFiles[k]);
          if (String.Compare(temp2, temp, true) == 0) {
            found = true;
            break;
          }
        }
        if (!found)
          newCollection.Add(paths[i]);
      }
      return newCollection;
    }

    /// <summary>
    /// Returns the next level folder below parentFolder for a deeper folder, as a full folder name.
    /// With parent "A" and current "A_B_C", it strips "A_" to get "B_C" and returns "A_B".
    /// </summary>
    private string GetVirtualFolder(string currentFolder, string parentFolder) {
      if (currentFolder == null || currentFolder.Length == 0 || parentFolder == null)
        return string.Empty;
      if(currentFolder.Length <= parentFolder.Length)
        return string.Empty;
      if(parentFolder.Length == 0)
        return GetFolderFirstLevelName(currentFolder);
      string strippedFolder = RemoveParentFolderPrefix(currentFolder, parentFolder + STR_FolderNameSeparator);
      string firstLevel = GetFolderFirstLevelName(strippedFolder);
      return firstLevel.Length == 0 ? string.Empty : parentFolder + STR_FolderNameSeparator + firstLevel;
    }

    /// <summary>
    /// True only for direct children. With an empty parent, any name without "_" is top level.
    /// Otherwise the parent text is cut off without its separator, and the rest must have its last
    /// "_" at position 0: parent "A" with "A_B" leaves "_B" (true), "A_B_C" leaves "_B_C" (false)
    /// and "AB" leaves "B" (false).
    /// </summary>
    private bool IsFolderParented(string currentFolder, string parentFolder) {
      if (currentFolder == null || currentFolder.Length == 0 || parentFolder == null)
        return false;
      if (currentFolder.Length <= parentFolder.Length)
        return false;
      if (parentFolder.Length == 0) {
        int firstSeparatorIndex = currentFolder.IndexOf(STR_FolderNameSeparator);
        return (firstSeparatorIndex < 0);
      }

      string strippedFolder = RemoveParentFolderPrefix(currentFolder, parentFolder);
      int separatorIndex = strippedFolder.LastIndexOf(STR_FolderNameSeparator);
      return separatorIndex == 0; ;
    }

    /// <summary>
    /// True for the folder itself and for anything below it, and for every folder when the parent
    /// is empty; "A_B" is in "A", but "AB" is not.
    /// </summary>
    private bool IsInFolder(string currentFolder, string parentFolder) {
      if (currentFolder == null || parentFolder == null)
        return false;
      if (parentFolder.Length == 0 || currentFolder == parentFolder)
        return true;
      if (currentFolder.Length <= parentFolder.Length)
        return false;
      int index = currentFolder.IndexOf(parentFolder + STR_FolderNameSeparator);
      return index == 0;
    }

    /// <summary>
    /// Returns what follows parentFolder when currentFolder starts with it and is longer; otherwise
    /// returns an empty string.
    /// </summary>
    private string RemoveParentFolderPrefix(string currentFolder, string parentFolder) {
      if (currentFolder == null || currentFolder.Length == 0 || parentFolder == null)
        return string.Empty;
      if (currentFolder.Length <= parentFolder.Length)
        return string.Empty;
      int index = currentFolder.IndexOf(parentFolder);
      if (index != 0)
        return string.Empty;
      return currentFolder.Substring(parentFolder.Length);
    }

    /// <summary>
    /// Flushes the active child, directly if it is this instance and through Dispose otherwise. It
    /// then disposes every child in Folders, each of which flushes through its Dispose override,
    /// and empties Folders. The IsDisposed check skips the active child already disposed above, and
    /// the active storage stays a blank instance until the caller reselects.
    /// </summary>
    private void SaveChangesAndRemoveAllFolders() {
      if (_ActiveStorage == this)
        _ActiveStorage.UpdateStorage();
      else _ActiveStorage.Dispose();
      try {
        foreach (Hashtable instanceTable in Folders.Values)
          foreach (DecoupledStorage decoupledStorage in instanceTable.Values)
            if((decoupledStorage != null) && !decoupledStorage.IsDisposed)
              decoupledStorage.Dispose();
        Folders.Clear();
      }
      catch (Exception e) {
        Log.SendException("Error while loading SubFolders in DecoupledStorage", e);
      }
      _ActiveStorage = new DecoupledStorage();
    }

    /// <summary>
    /// Root folder with no language, which makes this instance the active storage.
    /// </summary>
    private void SelectStartActiveStorageObject() {
      SelectActiveStorageObject(string.Empty, string.Empty);
    }

    /// <summary>
    /// Writes each language child of one folder table; every value is cast to DecoupledStorage.
    /// </summary>
    internal void WriteFolderData(Hashtable languageSpecificStorage) {
      if (languageSpecificStorage == null)
        return;
      foreach (DictionaryEntry entry in languageSpecificStorage) {
        DecoupledStorage storage = (DecoupledStorage)entry.Value;
        storage.WriteStorageData();
      }
    }

    /// <summary>
    /// Page name for a folder child: "Editor\Templates" with "A" gives "Editor\Templates_A"; no
    /// folder keeps the name, and an empty base name gives an empty string.
    /// </summary>
    protected string GetNewBaseName(string oldBaseName, string folder) {
      if (oldBaseName == null || oldBaseName.Length == 0)
        return string.Empty;
      if (folder == null || folder.Length == 0)
        return oldBaseName;
      return String.Format("{0}{1}{2}", oldBaseName, STR_FolderNameSeparator, folder);
    }

    /// <summary>
    /// Uses FileName minus its extension as a directory and adds the active storage's language
    /// extension: FileName ...\Templates.xml, "Data.bin" and ".CSharp" give
    /// ...\Templates\Data.CSharp.bin.
    /// </summary>
    protected string MakeReadPath(string fileName) {
      string ext = System.IO.Path.GetExtension(fileName);
      string fileNameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(fileName);
      return System.IO.Path.Combine(System.IO.Path.ChangeExtension(FileName, null), fileNameWithoutExt) + ActiveStorage._LanguageExtension + ext;
    }

    /// <summary>
    /// Inserts the serialized language suffix before the extension of a full path and keeps its
    /// directory: ...\Templates\Data.bin becomes ...\Templates\Data.CSharp.bin, or stays unchanged
    /// when the language has no extension of its own.
    /// </summary>
    protected string MakeWritePath(string fileName) {
      string ext = System.IO.Path.GetExtension(fileName);
      string fileNameWOE = System.IO.Path.GetFileNameWithoutExtension(fileName);
      return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileName), fileNameWOE) + GetExtensionSerialized(LanguageID) + ext;
    }

    /// <summary>
    /// The root with no language or folder is this instance. Otherwise the child is looked up by
    /// language in the current folder's table, or created and registered there with the base
    /// folder, the page name extended by the folder, the language and its extension.
    /// </summary>
    protected void SelectActiveStorageObject() {
      if (_LanguageID == string.Empty && string.IsNullOrEmpty(_FolderName)) {
        _ActiveStorage = this;
        return;
      }
      // Reading ActiveFolder adds an empty table for the folder if none exists, so selecting a
      // folder also registers it in Folders.
      if (ActiveFolder.ContainsKey(_LanguageID)) {
        _ActiveStorage = (DecoupledStorage)ActiveFolder[_LanguageID];
        return;
      }
      _ActiveStorage = new DecoupledStorage();
      // The child inherits the base folder, so its files resolve under it when this instance was
      // made by Create.
      _ActiveStorage._BaseFolder = _BaseFolder;
      _ActiveStorage._PageName = GetNewBaseName(_PageName, _FolderName);
      _ActiveStorage._LanguageID = _LanguageID;
      _ActiveStorage._LanguageExtension = GetExtension(_LanguageID);
      ActiveFolder[_LanguageID] = _ActiveStorage;
    }

    protected void SelectActiveStorageObject(string languageID, string folderName) {
      _LanguageID = languageID;
      _FolderName = folderName;
      SelectActiveStorageObject();
    }

    internal void LogReadException(string section, string key, Exception ex) {
      Log.SendException(string.Format("Exception occurred while reading {0}:{1} from {2}", section, key, DisplayName), ex);
    }

    /// <summary>
    /// Clears each child's storage object; the children stay in the table.
    /// </summary>
    private void ClearFolder(Hashtable folder) {
      if (folder == null)
        return;
      foreach (DecoupledStorage storageForFolder in folder.Values) {
        storageForFolder.Clear();
      }
    }

    /// <summary>
    /// Full page name with the language in parentheses, for example "Editor\Templates_A(CSharp)".
    /// </summary>
    public string DisplayName {
      get {
        string displayName = GetFullPageName();
        if ((_LanguageID != null) && (_LanguageID.Length > 0))
          displayName += "(" + _LanguageID + ")";
        return displayName;
      }
    }

    /// <summary>
    /// Language table of the current folder, created and stored in Folders on first access.
    /// </summary>
    protected Hashtable ActiveFolder {
      get {
        if (Folders.ContainsKey(_FolderName))
          return (Hashtable)Folders[_FolderName];
        else {
          Hashtable newHash = new Hashtable();
          Folders[_FolderName] = newHash;
          return newHash;
        }
      }
    }

    /// <summary>
    /// Null unless the type is INI; in that case, the storage object's file if it is an IniFile.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected internal IniFile IniFile {
      get {
        if (_StorageObjectType != StorageObjectType.INI)
          return null;
        return StorageObjectFile as IniFile;
      }
    }

    internal DecoupledStorage ActiveStorage {
      get {
        if (_ActiveStorage == null)
          _ActiveStorage = this;
        return _ActiveStorage;
      }
    }

    internal string BaseFolder {
      get { return _BaseFolder; }
    }

    /// <summary>
    /// Directory part of the bare page name, without the folder: "Editor\Templates" gives "Editor",
    /// and a name without a separator gives an empty string.
    /// </summary>
    internal string Category {
      get {
        int index = _PageName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
        if (index < 0)
          return string.Empty;
        return _PageName.Substring(0, index);
      }
    }

    internal Hashtable Folders {
      get {
        if (_Folders == null)
          _Folders = DictionaryFactory.CreateAdaptiveHash();
        return _Folders;
      }
    }

    /// <summary>
    /// Last segment of the full page name, folder included: "Editor\Templates" with folder "A"
    /// gives "Templates_A".
    /// </summary>
    internal string PageName {
      get {
        string fullName = GetFullPageName();
        int index = fullName.LastIndexOf(Path.DirectorySeparatorChar);
        if (index < 0)
          return fullName;
        return fullName.Substring(index + 1);
      }
    }

    public string FolderName {
      get { return _FolderName; }
      // Only a changed value reselects the active child.
      set {
        if (_FolderName == value)
          return;
        _FolderName = value;
        SelectActiveStorageObject();
      }
    }

    public string FileExtension {
      get { return _StorageObject.FileExtension; }
    }

    public string LanguageID {
      get { return _LanguageID; }
      // Only a changed value reselects the active child.
      set {
        if (_LanguageID == value)
          return;
        _LanguageID = value;
        SelectActiveStorageObject();
      }
    }

    public string[] Sections {
      get {
        return _StorageObject.Sections;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string FileName {
      get { return _StorageObject.FileName; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool Modified {
      get { return _StorageObject.Modified; }
      set { _StorageObject.Modified = value; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public object StorageObjectFile {
      get { return _StorageObject.StorageObjectFile; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public StorageObjectType StorageObjectType {
      get { return _StorageObjectType; }
      set { _StorageObjectType = value; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool SuppressErrorDialog {
      get { return _SuppressErrorDialog; }
      set { _SuppressErrorDialog = value; }
    }

    #region Sub Folders

    public System.Collections.Hashtable GetRootFolders() {
      return GetSubFolders(string.Empty);
    }

    /// <summary>
    /// Maps each direct child of parentFolder to its language table. A deeper folder is listed by
    /// its next level with a null value: parent "A" with "A_B_C" yields "A_B" -&gt; null. When a
    /// key turns up twice, the first value found is kept.
    /// </summary>
    public System.Collections.Hashtable GetSubFolders(string parentFolder) {
      Hashtable folders = new Hashtable();
      if (Folders.Count == 0)
        return folders;
      foreach (DictionaryEntry item in Folders) {
        string currentFolder = (string)item.Key;

        if (IsFolderParented(currentFolder, parentFolder)) {
          AddUniqueFolder(folders, currentFolder, item.Value);
          continue;
        }
        string virtualFolder = GetVirtualFolder(currentFolder, parentFolder);
        if (virtualFolder != null && virtualFolder.Length != 0)
          AddUniqueFolder(folders, virtualFolder, null);
      }
      return folders;
    }

    public void LoadSubFolders() {
      LoadSubFolders(string.Empty);
    }

    /// <summary>
    /// Rebuilds all children for one language from the files on disk. The first select sets the
    /// language and the root folder, so the flush below writes the matching storage. Each file then
    /// creates or finds the child for its folder name, and the finally block leaves the root folder
    /// active for languageID, even when a step throws.
    /// </summary>
    public void LoadSubFolders(string languageID) {
      SelectActiveStorageObject(languageID, string.Empty);
      SaveChangesAndRemoveAllFolders();
      string[] files = GetAvailableFiles();
      if (files == null || files.Length == 0) {
        SelectActiveStorageObject(languageID, string.Empty);
        return;
      }
      string prevLanguageID = _LanguageID;
      try {
        for (int i = 0; i < files.Length; i++) {
          // Restores the language before each selection so every file's child is keyed under the
          // same language.
          _LanguageID = prevLanguageID;
          _FolderName = GetFolderNameFromFile(files[i]);
          SelectActiveStorageObject();
        }
      }
      finally {
        SelectActiveStorageObject(languageID, string.Empty);
      }
    }

    #endregion
    #region Methods
    public void Clear() {
      _StorageObject.Clear();
    }

    /// <summary>
    /// Clears the root and every child in every folder; Folders keeps its entries.
    /// </summary>
    public void ClearAll() {
      Clear();
      foreach (Hashtable folder in Folders.Values) {
        ClearFolder(folder);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void Delete() {
      DeleteStorage(this);
    }

    /// <summary>
    /// Deletes the storage of the root and of every child; Folders keeps its entries.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void DeleteAll() {
      DeleteStorage(this);
      foreach (Hashtable folder in Folders.Values) {
        DeleteFolder(folder);
      }
    }

    /// <summary>
    /// Does nothing unless folderName is a known folder; otherwise it deletes that folder and every
    /// folder below it ("A" takes "A_B" too). The finally block deletes whatever was collected,
    /// even if collecting throws.
    /// </summary>
    public void DeleteFolder(string folderName) {
      if (Folders.Count == 0 || !Folders.ContainsKey(folderName))
        return;
      Hashtable deletedFolders = new Hashtable();
      try {
        FillDeletedFolders(folderName, deletedFolders);
      }
      finally {
        DeleteFolders(deletedFolders);
        deletedFolders.Clear();
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void DeleteIniFile() {
      DeleteStorage(this);
    }

    public void DeleteKey(string sectionName, string keyName) {
      _StorageObject.DeleteKey(sectionName, keyName);
    }

    /// <summary>
    /// Deletion goes through this instance's storage object, which receives the storage to delete.
    /// </summary>
    private void DeleteStorage(DecoupledStorage storage) {
      if (storage == null)
        return;
      _StorageObject.DeleteStorage(storage);
    }

    public void EraseSection(string sectionName) {
      _StorageObject.EraseSection(sectionName);
    }

    public string[] GetKeys(string section) {
      return _StorageObject.GetKeys(section);
    }

    public string[] GetSections() {
      return _StorageObject.GetSections();
    }

    public bool ValueExists(string section, string key) {
      return _StorageObject.ValueExists(section, key);
    }

    #endregion

    #region Read methods
    /// <summary>
    /// The read overloads fill in defaults (empty string, 0, Color.Empty, '\0', false,
    /// DateTime.MinValue, empty array) and unencoded mode, then hand the call to the storage
    /// object.
    /// </summary>
    public string ReadString(string section, string key) {
      return ReadString(section, key, string.Empty, false);
    }

    public string ReadString(string section, string key, bool encoded) {
      return ReadString(section, key, string.Empty, encoded);
    }

    public string ReadString(string section, string key, string defaultValue) {
      return ReadString(section, key, defaultValue, false);
    }

    public string ReadString(string section, string key, string defaultValue, bool encoded) {
      return _StorageObject.ReadString(section, key, defaultValue, encoded);
    }

    public int ReadInt32(string section, string key) {
      return ReadInt32(section, key, 0);
    }

    public int ReadInt32(string section, string key, int defaultValue) {
      return _StorageObject.ReadInt32(section, key, defaultValue);
    }

    public Color ReadColor(string section, string key) {
      return ReadColor(section, key, Color.Empty);
    }

    public Color ReadColor(string section, string key, Color defaultValue) {
      return _StorageObject.ReadColor(section, key, defaultValue);
    }

    public char ReadChar(string section, string key) {
      return ReadChar(section, key, '\0');
    }

    public char ReadChar(string section, string key, char defaultValue) {
      return _StorageObject.ReadChar(section, key, defaultValue);
    }

    public bool ReadBoolean(string section, string key) {
      return ReadBoolean(section, key, false);
    }

    public bool ReadBoolean(string section, string key, bool defaultValue) {
      return _StorageObject.ReadBoolean(section, key, defaultValue);
    }

    public DateTime ReadDateTime(string section, string key) {
      return ReadDateTime(section, key, DateTime.MinValue);
    }

    public DateTime ReadDateTime(string section, string key, DateTime defaultValue) {
      return _StorageObject.ReadDateTime(section, key, defaultValue);
    }

    public float ReadSingle(string section, string key) {
      return ReadSingle(section, key, 0.0f);
    }

    public float ReadSingle(string section, string key, float defaultValue) {
      return _StorageObject.ReadSingle(section, key, defaultValue);
    }

    public double ReadDouble(string section, string key) {
      return ReadDouble(section, key, 0.0);
    }

    public double ReadDouble(string section, string key, double defaultValue) {
      return _StorageObject.ReadDouble(section, key, defaultValue);
    }

    public string[] ReadStrings(string section, string key) {
      return ReadStrings(section, key, new string[] { }, false);
    }

    public string[] ReadStrings(string section, string key, bool encoded) {
      return ReadStrings(section, key, new string[] { }, encoded);
    }

    public string[] ReadStrings(string section, string key, string[] defaultValue) {
      return ReadStrings(section, key, defaultValue, false);
    }

    public string[] ReadStrings(string section, string key, string[] defaultValue, bool encoded) {
      return _StorageObject.ReadStrings(section, key, defaultValue, encoded);
    }

    public object ReadEnum(string section, string key, Type enumType, object defaultValue) {
      return _StorageObject.ReadEnum(section, key, enumType, defaultValue);
    }

    /// <summary>
    /// A null from the untyped read becomes defaultValue; any other value is cast to T.
    /// </summary>
    public T ReadEnum<T>(string section, string key, T defaultValue) {
      object value = ReadEnum(section, key, typeof(T), defaultValue);
      if (value == null)
        return defaultValue;
      return (T)value;
    }

    /// <summary>
    /// Only XML storage reads nodes; any other type logs a warning and returns null.
    /// </summary>
    public XmlNode ReadXmlNode(string name) {
      if (_StorageObjectType != StorageObjectType.XML) {
        Log.SendWarning("The current storage object type doesn't support reading an XmlNode.");
        return null;
      }
      return _StorageObject.ReadXmlNode(name);
    }
    #endregion

    #region  Write methods

    public void WriteString(string section, string key, string value) {
      WriteString(section, key, value, false);
    }

    public void WriteString(string section, string key, string value, bool encoded) {
      _StorageObject.WriteString(section, key, value, encoded);
    }

    public void WriteInt32(string section, string key, int value) {
      _StorageObject.WriteInt32(section, key, value);
    }

    public void WriteColor(string section, string key, Color value) {
      _StorageObject.WriteColor(section, key, value);
    }

    public void WriteChar(string section, string key, char value) {
      _StorageObject.WriteChar(section, key, value);
    }

    public void WriteBoolean(string section, string key, bool value) {
      _StorageObject.WriteBoolean(section, key, value);
    }

    public void WriteDateTime(string section, string key, DateTime value) {
      _StorageObject.WriteDateTime(section, key, value);
    }

    public void WriteSingle(string section, string key, float value) {
      _StorageObject.WriteSingle(section, key, value);
    }

    public void WriteDouble(string section, string key, double value) {
      _StorageObject.WriteDouble(section, key, value);
    }

    public void WriteStrings(string section, string key, string[] value) {
      WriteStrings(section, key, value, false);
    }

    public void WriteStrings(string section, string key, string[] value, bool encoded) {
      _StorageObject.WriteStrings(section, key, value, encoded);
    }

    public void WriteEnum(string section, string key, object value) {
      _StorageObject.WriteEnum(section, key, value);
    }

    /// <summary>
    /// Unlike the other writes, this marks the storage modified itself; on non-XML storage it logs
    /// a warning and writes nothing.
    /// </summary>
    public void WriteXmlNode(string name, XmlNode value) {
      if (_StorageObjectType != StorageObjectType.XML) {
        Log.SendWarning("The current storage object type doesn't support writing an XmlNode.");
        return;
      }
      _StorageObject.WriteXmlNode(name, value);
      _StorageObject.Modified = true;
    }

    #endregion
    #region Flushers

    /// <summary>
    /// Selecting the root first makes this instance the active storage, then the root and every
    /// child are written.
    /// </summary>
    public void UpdateStorage() {
      SelectStartActiveStorageObject();
      WriteStorageData();
    }
    #endregion
    /// <summary>
    /// Writes this instance's storage, then each child in every folder table; a value that is not a
    /// table reaches WriteFolderData as null and is ignored.
    /// </summary>
    public void WriteStorageData() {
      if (_StorageObject != null)
        _StorageObject.WriteStorageData(_SuppressErrorDialog);
      foreach (DictionaryEntry item in Folders) {
        Hashtable languageSpecificStorage = item.Value as Hashtable;
        WriteFolderData(languageSpecificStorage);
      }
    }

    /// <summary>
    /// Builds a storage whose paths all resolve under baseFolder; the storage object is created
    /// before these fields are set.
    /// </summary>
    public static DecoupledStorage Create(string baseFolder, string pageName) {
      DecoupledStorage storage = new DecoupledStorage();
      storage._BaseFolder = baseFolder;
      storage._PageName = pageName;
      return storage;
    }

    /// <summary>
    /// Joins category and page name with Path.Combine; a '\' inside category is kept as it is.
    /// </summary>
    public static DecoupledStorage Create(string baseFolder, string category, string pageName) {
      DecoupledStorage storage = new DecoupledStorage();
      storage._BaseFolder = baseFolder;
      storage._PageName = Path.Combine(category, pageName);
      return storage;
    }

    public object LoadSerialized(string fileName)
    {
      return LoadSerialized(fileName, null);
    }

    /// <summary>
    /// Reads from the page directory under the read path, adding the language suffix to fileName
    /// unless it already ends with it, and loads through CodeRush.Serialization.SmartLoad with the
    /// optional binder.
    /// </summary>
    public object LoadSerialized(string fileName, System.Runtime.Serialization.SerializationBinder serializationBinder)
    {
      string extension = GetExtensionSerialized(LanguageID);
      string actualFileName = GetFileNameWithLanguageID(fileName, extension);
      string path = GetReadPathFromFileName(actualFileName);
      return CodeRush.Serialization.SmartLoad(path, serializationBinder);
    }

    /// <summary>
    /// Same file naming as LoadSerialized, loaded as XML into type.
    /// </summary>
    public object LoadSerializedXml(string fileName, Type type, System.Runtime.Serialization.SerializationBinder serializationBinder)
    {
      string extension = GetExtensionSerialized(LanguageID);
      string actualFileName = GetFileNameWithLanguageID(fileName, extension);
      string path = GetReadPathFromFileName(actualFileName);
      return CodeRush.Serialization.SmartLoadXml(path, type, serializationBinder);
    }

    /// <summary>
    /// Writes into the page directory under the write path, with the language suffix added by
    /// MakeWritePath.
    /// </summary>
    public void SaveSerialized(object obj, string fileName)
    {
      CodeRush.Serialization.SmartSave(obj, MakeWritePath(GetWritePathFromFileName(fileName)));
    }

    public void SaveSerializedXml(object obj, string fileName)
    {
      CodeRush.Serialization.SmartSaveXml(obj, MakeWritePath(GetWritePathFromFileName(fileName)));
    }
  }
}
