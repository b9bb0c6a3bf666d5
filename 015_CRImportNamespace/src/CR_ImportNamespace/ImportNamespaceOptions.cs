/*
 * Holds the Import Namespace settings, reads and writes them through CodeRush DecoupledStorage,
 * and manages a cache folder on disk. Load builds a new instance, falling back to default values
 * when no storage is available. It reads the General values and then merges stored symbol
 * locations onto the built-in defaults. Save writes the General values, clears and rewrites the
 * whole symbol-location section, and then commits with UpdateStorage. The symbol-location list is
 * the state that the add, delete, lookup and comparison methods all share.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DevExpress.CodeRush.Core;

namespace CR_ImportNamespace
{
  public class ImportNamespaceOptions
  {
    /// <summary>
    /// The environment variable in this default is expanded only in GetCacheLocationPath, so the
    /// stored value keeps the unexpanded form.
    /// </summary>
    private const string STR_CacheLocationDefault = @"%LOCALAPPDATA%\CodeRush for VS .NET\1.1\ImportNamespaceCache";
    private const string STR_General = "General";
    private const bool BOOl_UseAliasForNestedTypeDefault = true;

    private const string STR_Enabled = "Enabled";
    private const bool BOOL_EnabledDefault = false;
    private string _CacheLocation = STR_CacheLocationDefault;
    private bool _UseAliasForNestedType = BOOl_UseAliasForNestedTypeDefault;

    private const string STR_CacheLocation = "CacheLocation";
    private const string STR_UseAliasForNestedType = "UseAliasForNestedType";
    private static bool profilingEnabled = true;
    private bool _Enabled = BOOL_EnabledDefault;
    /// <summary>
    /// This initializer uses a constant declared further down; C# constants can be referenced
    /// before their declaration, so their order in the class does not matter.
    /// </summary>
    private bool _EnableNotificationsInTheStatusBar = BOOl_EnableNotificationsInTheStatusBar;
    public static string GetCategory()
    {
      return @"Editor\Code Modification";
    }

    public static string GetPageName()
    {
      return "Import Namespace";
    }

    public static DecoupledStorage GetStorage()
    {
      // When CodeRush.Options is null this returns null, and Load(DecoupledStorage) then returns
      // Default instead of reading anything.
      if (CodeRush.Options != null)
        return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
      return null;
    }

    public static ImportNamespaceOptions Default
    {
      get
      {
        return new ImportNamespaceOptions();
      }
    }

    public static ImportNamespaceOptions Load()
    { 
      return Load(GetStorage());
    }

    /// <summary>
    /// Linear search on Name that returns the first match, or null when none matches.
    /// </summary>
    private SymbolsLocation GetLocationByName(List<SymbolsLocation> locations, string name)
    {
      foreach (SymbolsLocation location in locations)
        if (location.Name == name)
          return location;
      return null;
    }

    /// <summary>
    /// Matches on StorageItemName, not on Name.
    /// </summary>
    private bool JustAdded(List<SymbolsLocation> justAdded, SymbolsLocation newLocation)
    {
      foreach (SymbolsLocation loc in justAdded)
        if (loc.StorageItemName == newLocation.StorageItemName)
          return true;
      return false;
    }

    /// <summary>
    /// A stored location is appended to both lists unless a location with the same Name already
    /// exists and its StorageItemName is already in justAdded. Only in that case is the first
    /// same-named location updated in place. Because justAdded starts as a copy of the defaults, a
    /// stored entry for a built-in location updates that default instead of duplicating it.
    /// </summary>
    private void MergeWithLocations(List<SymbolsLocation> locations, SymbolsLocation newLocation, List<SymbolsLocation> justAdded)
    {
      SymbolsLocation location = GetLocationByName(locations, newLocation.Name);
      if (location == null || !JustAdded(justAdded, newLocation))
      {
        justAdded.Add(newLocation);
        locations.Add(newLocation);
      }
      else
      {
        location.Enabled = newLocation.Enabled;
        // System locations keep their own description; stored text replaces only the description
        // of custom entries.
        if (!location.System)
          location.Description = newLocation.Description;
      }
    }

    private void LoadSymbolsLocationList(DecoupledStorage storage)
    {
      // Merging never removes entries, so every default location is in the list after loading,
      // even if storage lacks it.
      List<SymbolsLocation> tempLocations = new List<SymbolsLocation>(SymbolsLocation.GetDefaults());
      List<SymbolsLocation> justAdded = new List<SymbolsLocation>(tempLocations);
      foreach (string item in storage.ReadStrings(STR_SymbolsLocation, STR_SymbolsLocationItems))
      {
        string section = GetSymbolsLocationSection(item);
        string name = storage.ReadString(section, STR_Name, String.Empty);
        string descr = storage.ReadString(section, STR_Description, String.Empty);
        bool enabled = storage.ReadBoolean(section, STR_Enabled, false);
        if (!String.IsNullOrEmpty(name))
          MergeWithLocations(tempLocations, SymbolsLocation.Create(name, descr, enabled), justAdded);
      }
      // The field is replaced only after the merge loop ends, so a partly merged list is never
      // assigned.
      _SymbolsLocationList = tempLocations;
    }
    

    private string GetSymbolsLocationSection(string item)
    {
      // For example, an item named "A1" maps to the section "SymbolsLocation.A1".
      return STR_SymbolsLocation + "." + item;
    }

    /// <summary>
    /// Reads the current item list to find each section, so it must run before the new list is
    /// written. It deletes each section's keys and then the list itself, so locations that were
    /// removed do not linger in storage.
    /// </summary>
    private void ClearStoredSymbolsLocations(DecoupledStorage storage)
    {
      foreach (string item in storage.ReadStrings(STR_SymbolsLocation, STR_SymbolsLocationItems))
      {
        string section = GetSymbolsLocationSection(item);
        storage.DeleteKey(section, STR_Name);
        storage.DeleteKey(section, STR_Description);
        storage.DeleteKey(section, STR_Enabled);
      }
      storage.DeleteKey(STR_SymbolsLocation, STR_SymbolsLocationItems);
    }

    private void SaveSymbolsLocationList(DecoupledStorage storage)
    {
      // Clearing runs even when the list is empty, so saving an empty list erases all stored
      // locations.
      ClearStoredSymbolsLocations(storage);
      if (_SymbolsLocationList == null || _SymbolsLocationList.Count == 0)
        return;
      List<String> items = new List<string>();
      foreach (SymbolsLocation item in _SymbolsLocationList)
        items.Add(item.StorageItemName);
      storage.WriteStrings(STR_SymbolsLocation, STR_SymbolsLocationItems, items.ToArray());
      // items was built from the list in the same order, so items[i] is the storage name of the
      // location at i.
      for (int i = 0; i < _SymbolsLocationList.Count; i++)
      {
        SymbolsLocation location = _SymbolsLocationList[i];
        string section = GetSymbolsLocationSection(items[i]);
        storage.WriteString(section, STR_Name, location.Name);
        // System locations are saved with an empty description. On load, MergeWithLocations does
        // not copy a description onto System entries, so their built-in text is kept.
        storage.WriteString(section, STR_Description, location.System ? string.Empty : location.Description);
        storage.WriteBoolean(section, STR_Enabled, location.Enabled);
      }
    }

    public static ImportNamespaceOptions Load(DecoupledStorage storage)
    {
        // Null storage yields built-in values without reading anything.
        if (storage == null)
            return ImportNamespaceOptions.Default;
        ImportNamespaceOptions options = new ImportNamespaceOptions();
        options.Enabled = storage.ReadBoolean(STR_General, STR_Enabled, BOOL_EnabledDefault);
        options.CacheLocation = storage.ReadString(STR_General, STR_CacheLocation, STR_CacheLocationDefault);
        options.UseAliasForNestedType = storage.ReadBoolean(STR_General, STR_UseAliasForNestedType, BOOl_UseAliasForNestedTypeDefault);
        options.EnableNotificationsInTheStatusBar = storage.ReadBoolean(STR_General, STR_EnableNotificationsInTheStatusBar, BOOl_EnableNotificationsInTheStatusBar);
        options.LoadSymbolsLocationList(storage);
        return options;
    }

    public static void Save(DecoupledStorage storage, ImportNamespaceOptions options)
    {
        // Returns quietly, without writing, if either argument is null.
        if (storage == null || options == null)
            return;
        storage.WriteBoolean(STR_General, STR_Enabled, options.Enabled);
        storage.WriteString(STR_General, STR_CacheLocation, options.CacheLocation);
        storage.WriteBoolean(STR_General, STR_UseAliasForNestedType, options.UseAliasForNestedType);
        storage.WriteBoolean(STR_General, STR_EnableNotificationsInTheStatusBar, options.EnableNotificationsInTheStatusBar);
        options.SaveSymbolsLocationList(storage);
        // Runs only after every value and the location section have been written.
        storage.UpdateStorage();
    }

    public bool Enabled
    {
      get { return _Enabled; }
      set { _Enabled = value; }
    }

    public string CacheLocation
    {
      get { return _CacheLocation; }
      set { _CacheLocation = value; }
    }

    public bool UseAliasForNestedType
    {
      get { return _UseAliasForNestedType; }
      set { _UseAliasForNestedType = value; }
    }

    public bool EnableNotificationsInTheStatusBar
    {
      get { return _EnableNotificationsInTheStatusBar; }
      set { _EnableNotificationsInTheStatusBar = value; }
    }

    /// <summary>
    /// Starts with the defaults, so Default and any new instance have the built-in locations
    /// without loading.
    /// </summary>
    private List<SymbolsLocation> _SymbolsLocationList = new List<SymbolsLocation>(SymbolsLocation.GetDefaults());
    public IEnumerable<SymbolsLocation> SymbolsLocationList
    {
      get { return _SymbolsLocationList; }
    }

    /// <summary>
    /// Lazy iterator that yields only non-System entries, read from the list as it is when
    /// enumerated.
    /// </summary>
    public IEnumerable<SymbolsLocation> GetCustomSymbolLocations()
    {
      if (_SymbolsLocationList != null)
        foreach (SymbolsLocation item in _SymbolsLocationList)
          if (!item.System)
            yield return item;
    }

    public string GetCacheLocationPath()
    {
      return GetCacheLocationPath(CacheLocation);
    }

    public static string GetCacheLocationPath(string cacheLocation)
    {
      // Expands variables first, then resolves the result. A relative value resolves against the
      // process's current directory.
      return Path.GetFullPath(Environment.ExpandEnvironmentVariables(cacheLocation));
    }

    /// <summary>
    /// Sums only the files directly in the cache folder, because GetFiles without a search option
    /// does not recurse. Any exception yields 0, so 0 can mean missing, empty or unreadable.
    /// </summary>
    public long GetCurrentCacheSize()
    {
      try
      {
        string path = GetCacheLocationPath();
        if (!Directory.Exists(path))
          return 0;
        long size = 0;
        string[] files = Directory.GetFiles(path);
        foreach (string filename in files)
        {
          FileInfo info = new FileInfo(filename);
          size += info.Length;
        }
        return size;
      }
      catch
      {
        return 0;
      }
    }

    /// <summary>
    /// Deletes the folder and everything under it. Unlike GetCurrentCacheSize, it does not catch
    /// exceptions, so they reach the caller.
    /// </summary>
    public void ClearCache()
    {
      string path = GetCacheLocationPath();
      if (Directory.Exists(path))
        Directory.Delete(path, true);
    }

    private const string STR_SymbolsLocation = "SymbolsLocation";
    private const string STR_SymbolsLocationItems = "SymbolsLocationItems";
    private const string STR_Name = "Name";
    private const string STR_Description = "Description";

    private const bool BOOl_EnableNotificationsInTheStatusBar = false;
    private const string STR_EnableNotificationsInTheStatusBar = "EnableNotificationsInTheStatusBar";
    public void AddSymbolsLocation(SymbolsLocation location)
    {
      _SymbolsLocationList.Add(location);
    }

    public void DeleteSymbolsLocation(SymbolsLocation location)
    {
      _SymbolsLocationList.Remove(location);
    }

    public SymbolsLocation GetLocationByName(string name)
    {
      return GetLocationByName(_SymbolsLocationList, name);
    }

    /// <summary>
    /// Membership uses SymbolsLocation.Equals rather than reference identity.
    /// </summary>
    public bool Contains(SymbolsLocation location)
    {
      foreach (SymbolsLocation loc in _SymbolsLocationList)
        if (loc.Equals(location))
          return true;
      return false;
    }

    /// <summary>
    /// Order is ignored. It checks only that each given location is contained and that the counts
    /// match. For example, with the list {A, B} and the input {A, A}, both checks pass and the
    /// result is true.
    /// </summary>
    public bool SymbolsLocationIsEqualTo(IEnumerable<SymbolsLocation> locations)
    {
      int count = 0;
      foreach (SymbolsLocation loc in locations)
      {
        count++;
        if (!Contains(loc))
          return false;
      }
      return count == _SymbolsLocationList.Count;
    }

    /// <summary>
    /// The backing field is set only by its initializer, so this reads true.
    /// </summary>
    public static bool ProfilingEnabled
    {
      get { return profilingEnabled; }
    }
  }
}
