/*
 * Keeps the list of saved color scheme names, the active scheme and the light/dark scheme choices,
 * and persists the general settings through a DecoupledStorage page. Load reads those settings and
 * then scans the settings folders for scheme files to fill the name list. Schemes opened or
 * created while the options page is open go into a viewed list. Save writes every scheme in that
 * list, and CancelChanges drops the list and restores the values that OnPrepareOptionsPage cached,
 * so that method must run first. ActiveThemeName picks the dark or light name when following the
 * Visual Studio theme, and ActiveTheme loads the resolved scheme on first use.
 */
#region Using

using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Messages;

#endregion

namespace WelbeVik {
  public class ColorSchemes {
    #region Const
    const string STR_General = "General";
    const string STR_ActiveThemeName = "Active Scheme";
    const string STR_NewThemeBaseName = "New Scheme";
    const string STR_LastFocusedGroup = "Last Focused Group";
    const string STR_LastFocusedSetting = "Last Focused Setting";
    const string STR_AdjustToVSTheme = "Adjust To VS Theme";
    const string STR_DarkThemeName = "Dark Scheme Name";
    const string STR_LightThemeName = "Light Scheme Name";
    const bool BOOL_AdjustToVSTheme = true;
    #endregion

    /// <summary>
    /// Known scheme names without the file prefix; Add, Load and Save keep it free of empty entries
    /// and duplicates, but CollectDefaultTheme adds directly.
    /// </summary>
    List<string> _Names;
    ColorSettingOptScheme _ActiveTheme;
    string _ActiveThemeName;
    string _LastFocusedGroup;
    string _LastFocusedSetting;
    bool _AdjustToVSTheme;
    string _LightThemeName;
    string _DarkThemeName;

    /// <summary>
    /// Schemes touched since OnPrepareOptionsPage; Save writes each one and then clears the list,
    /// and CancelChanges discards them unsaved.
    /// </summary>
    List<ColorSettingOptScheme> _ViewedSchemes;

    // for "Cancel"
    ColorSettingOptScheme _CachedActiveTheme;
    string _CachedActiveThemeName;
    bool _CachedAdjustToVSTheme;
    string _CachedLightThemeName;
    string _CachedDarkThemeName;

    #region private
    /// <summary>
    /// Skips empty and already listed names; List.Contains uses ordinal, case-sensitive string
    /// equality, so "Dark" and "dark" are both kept.
    /// </summary>
    void Add(string name) {
      if (string.IsNullOrEmpty(name))
        return;

      if (Names.Contains(name))
        return;

      Names.Add(name);
    }

    /// <summary>
    /// Returns the parent folders of the settings write path and the installed file path, keeping
    /// only folders that exist, so the result can hold zero, one or two entries, possibly the same
    /// folder twice.
    /// </summary>
    string[] GetPaths(DecoupledStorage storage) {
      string writePath = string.Empty;
      string appDataPath = string.Empty;

      ZenmeRixPaths paths = new ZenmeRixPaths();

      string account = storage.DisplayName;

      writePath = paths.GetSettingsWritePath(account);
      string installedPath = paths.GetInstalledFilePath(account);

      writePath = Path.GetFullPath(writePath);
      string fullPath = Path.GetFullPath(installedPath);

      List<string> result = new List<string>();

      DirectoryInfo directoryInfo = Directory.GetParent(writePath);

      if (directoryInfo.Exists)
        result.Add(directoryInfo.FullName);

      directoryInfo = Directory.GetParent(fullPath);

      if (directoryInfo.Exists)
        result.Add(directoryInfo.FullName);

      return result.ToArray();
    }

    public void CollectExistingThemes() {

      using (DecoupledStorage storage = GetStorage()) {
        CollectExistingThemes(storage);
      }
    }

    /// <summary>
    /// Rebuilds Names from scratch. Names is cleared before the scan, so a failure leaves it empty
    /// or partly filled.
    /// </summary>
    void CollectExistingThemes(DecoupledStorage storage) {
      if (storage == null)
        return;

      Names.Clear();

      try {
        string ext = storage.FileExtension;

        string[] paths = GetPaths(storage);

        List<string> items = new List<string>();
        string mask = string.Format("*{0}", ext);

        foreach (string path in paths) {
          string[] files = Directory.GetFiles(path, mask);

          if (files == null || files.Length == 0)
            continue;

          items.AddRange(files);
        }

        // Scheme files share the prefix that the page-name helper gives for an empty scheme name;
        // the prefix is stripped below and the rest is taken as the scheme name.
        string baseName = ColorSettingOptScheme.GetDecoupledStoragePageName(string.Empty);
        string mainName = Path.GetFileNameWithoutExtension(storage.FileName);

        foreach (string item in items) {
          string fileName = Path.GetFileNameWithoutExtension(item);

          // Skips the general settings file of this page itself; the match ignores case.
          if (string.Compare(mainName, fileName, true) == 0)
            continue;

          if (string.IsNullOrEmpty(fileName))
            continue;

          if (!fileName.StartsWith(baseName))
            continue;

          fileName = fileName.Remove(0, baseName.Length);

          // The same file can be found in both folders, so this check keeps each name once.
          if (!Names.Contains(fileName))
            Names.Add(fileName);
        }


      } catch (Exception ex) {
        // Errors are logged and swallowed, so Load still completes.
        Log.SendException(ex);
      }
    }

    /// <summary>
    /// Returns the first viewed scheme whose name matches exactly (case-sensitive), or null.
    /// </summary>
    ColorSettingOptScheme FindInViewed(string name) {
      if (string.IsNullOrEmpty(name))
        return null;

      foreach (ColorSettingOptScheme scheme in ViewedSchemes) {
        if (scheme.Name == name)
          return scheme;
      }

      return null;
    }
    #endregion

    #region properties
    List<string> Names {
      get {
        if (_Names == null)
          _Names = new List<string>();

        return _Names;
      }
    }

    List<ColorSettingOptScheme> ViewedSchemes {
      get {
        if (_ViewedSchemes == null)
          _ViewedSchemes = new List<ColorSettingOptScheme>();

        return _ViewedSchemes;
      }
    }

    /// <summary>
    /// True on Visual Studio 2012 or later.
    /// </summary>
    static bool VSSupportDarkTheme {
      get { return VisualStudioManager.VersionAtLeast(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2012); }
    }
    #endregion

    #region Visible
    /// <summary>
    /// Snapshots the fields that CancelChanges restores, then starts a new viewed list seeded with
    /// the loaded active scheme; if none is loaded, Viewed ignores the null.
    /// </summary>
    public void OnPrepareOptionsPage() {
      _CachedActiveTheme = _ActiveTheme;
      _CachedActiveThemeName = _ActiveThemeName;
      _CachedAdjustToVSTheme = _AdjustToVSTheme;
      _CachedLightThemeName = _LightThemeName;
      _CachedDarkThemeName = _DarkThemeName;

      ViewedSchemes.Clear();

      Viewed(_ActiveTheme);
    }
    #endregion

    #region Cancel
    public void CancelChanges() {
      _ActiveTheme = _CachedActiveTheme;
      _ActiveThemeName = _CachedActiveThemeName;
      _AdjustToVSTheme = _CachedAdjustToVSTheme;
      _LightThemeName = _CachedLightThemeName;
      _DarkThemeName = _CachedDarkThemeName;

      ViewedSchemes.Clear();
    }
    #endregion

    #region Reset
    /// <summary>
    /// The active scheme is looked up only among viewed schemes. With adjusting on (the default),
    /// the lookup name is the dark or light name, which falls back to "Default" when not in Names.
    /// If nothing matches, the active scheme is left unloaded. Every viewed scheme is then reset.
    /// </summary>
    public void ResetToDefaults(IEnumerable<ColorSettingGroup> groups) {
      _ActiveThemeName = "Default";
      _AdjustToVSTheme = BOOL_AdjustToVSTheme;
      _LightThemeName = "Light";
      _DarkThemeName = "Dark";

      _ActiveTheme = FindInViewed(ActiveThemeName);

      Viewed(ActiveTheme);

      foreach (ColorSettingOptScheme scheme in ViewedSchemes) {
        scheme.RestoreDefaults(groups, false);
      }
    }
    #endregion

    #region Load Active
    /// <summary>
    /// Returns early only when the loaded scheme already carries the resolved name. For example,
    /// after Visual Studio switches from light to dark with adjusting on, the name changes and the
    /// scheme is reloaded. A "Default" scheme with no file is built in memory from the global
    /// groups instead of groups.
    /// </summary>
    public void LoadActiveTheme(IEnumerable<ColorSettingGroup> groups) {
      if (_ActiveTheme != null && ActiveThemeName == _ActiveTheme.Name)
        return;

      if (ActiveThemeName == "Default" && !ColorSettingOptScheme.ExsistsOnDisk(ActiveThemeName)) {
        _ActiveTheme = ColorSettingOptScheme.BuildDefault(CodeRush.Color.ColorSettingGroups);
        return;
      }

      _ActiveTheme = new ColorSettingOptScheme(ActiveThemeName);
      _ActiveTheme.Load(groups);
    }
    #endregion

    #region Viewed
    /// <summary>
    /// Null and already listed schemes are ignored, so a scheme is saved once per Save.
    /// </summary>
    public void Viewed(ColorSettingOptScheme scheme) {
      if (scheme == null)
        return;

      if (ViewedSchemes.Contains(scheme))
        return;

      ViewedSchemes.Add(scheme);
    }
    #endregion

    #region Static
    public static string GetCategory() {
      return "Editor\\Painting";
    }

    public static string GetPageName() {
      return "Color Schemes";
    }

    /// <summary>
    /// Each call creates a new storage; callers dispose it with using.
    /// </summary>
    public DecoupledStorage GetStorage() {
      return new DecoupledStorage(GetCategory(), GetPageName());
    }

    /// <summary>
    /// Each value falls back to its built-in default when missing from storage, and the scheme
    /// names are collected with the same storage object before it is disposed.
    /// </summary>
    public void Load() {

      using (DecoupledStorage storage = GetStorage()) {
        _ActiveThemeName = storage.ReadString(STR_General, STR_ActiveThemeName, "Default");
        _LastFocusedGroup = storage.ReadString(STR_General, STR_LastFocusedGroup, string.Empty);
        _LastFocusedSetting = storage.ReadString(STR_General, STR_LastFocusedSetting, string.Empty);

        _AdjustToVSTheme = storage.ReadBoolean(STR_General, STR_AdjustToVSTheme, BOOL_AdjustToVSTheme);
        _LightThemeName = storage.ReadString(STR_General, STR_LightThemeName, "Light");
        _DarkThemeName = storage.ReadString(STR_General, STR_DarkThemeName, "Dark");

        CollectExistingThemes(storage);

        // A default-type active name without a scheme file is cleared; the ActiveThemeName getter
        // then falls back to "Default".
        if (ColorSchemeNames.IsDefaultScheme(_ActiveThemeName) && !Exists(_ActiveThemeName))
          _ActiveThemeName = null;
      }
    }

    public void Save() {
      using (DecoupledStorage storage = GetStorage()) {
        // Prefers the loaded scheme's name, which can differ from the stored field, for example
        // when the dark or light scheme is in use.
        string name = _ActiveTheme != null ? _ActiveTheme.Name : _ActiveThemeName;

        storage.WriteString(STR_General, STR_ActiveThemeName, name);
        storage.WriteString(STR_General, STR_LastFocusedGroup, _LastFocusedGroup);
        storage.WriteString(STR_General, STR_LastFocusedSetting, _LastFocusedSetting);
        storage.WriteBoolean(STR_General, STR_AdjustToVSTheme, _AdjustToVSTheme);
        storage.WriteString(STR_General, STR_LightThemeName, _LightThemeName);
        storage.WriteString(STR_General, STR_DarkThemeName, _DarkThemeName);
      }

      foreach (ColorSettingOptScheme scheme in ViewedSchemes) {
        scheme.Save();
        // Adding the name makes schemes created in this session count as existing afterwards.
        Add(scheme.Name);
      }

      ViewedSchemes.Clear();
    }
    #endregion

    #region AddNew/Remove
    /// <summary>
    /// Order matters: an already active name does nothing, a viewed scheme is reused, a scheme
    /// known by name is left unloaded so ActiveTheme loads it later, and only an unknown name
    /// produces a renamed copy that is added to Names.
    /// </summary>
    public void AddNew(string name) {
      if (string.IsNullOrEmpty(name))
        return;

      if (_ActiveThemeName == name)
        return;

      ColorSettingOptScheme scheme = FindInViewed(name);

      if (scheme != null) {
        _ActiveTheme = scheme;
        _ActiveThemeName = name;
        return;
      }

      if (Exists(name)) {
        _ActiveTheme = null;
        _ActiveThemeName = name;
        return;
      }

      // Copies the active scheme, loading it first when none is loaded yet.
      _ActiveTheme = ActiveTheme.Clone() as ColorSettingOptScheme;
      _ActiveTheme.Name = name;
      _ActiveThemeName = name;

      Add(name);
    }

    /// <summary>
    /// Does nothing unless a scheme is loaded and allows deletion. The finally block clears both
    /// fields even if Delete throws, so the next read resolves and loads the active scheme again,
    /// and the exception still propagates.
    /// </summary>
    public void DeleteActive() {
      if (_ActiveTheme == null || !_ActiveTheme.CanBeDeleted())
        return;

      try {

        _ActiveTheme.Delete();

        if (Names.Contains(_ActiveTheme.Name))
          Names.Remove(_ActiveTheme.Name);

        if (Names.Count > 0)
          _ActiveThemeName = Names[0];

      } finally {
        _ActiveThemeName = null;
        _ActiveTheme = null;
      }

    }

    #endregion

    #region Existing Names
    /// <summary>
    /// Appends a counter directly after the base name. For example, if "New Scheme" and "New
    /// Scheme1" exist, the loop tries "New Scheme1", then "New Scheme2", and returns that.
    /// </summary>
    public string GetUniqueThemeName() {
      string text = STR_NewThemeBaseName;

      int index = 1;

      while (Exists(text)) {
        text = string.Format("{0}{1}", STR_NewThemeBaseName, index);
        index++;
      }

      return text;

    }

    /// <summary>
    /// Saves either the collected default for themeName or, when none is found, a built default.
    /// The name is then appended without the checks in Add.
    /// </summary>
    public void CollectDefaultTheme(string themeName) {
      IEnumerable<ColorSettingGroup> groups = CodeRush.Color.ColorSettingGroups;

      ColorSettingOptScheme defaultScheme = ColorSettingOptScheme.CollectDefault(themeName, CodeRush.Color.ColorSettingGroups);

      if (defaultScheme == null)
        defaultScheme = ColorSettingOptScheme.BuildDefault(groups);

      defaultScheme.Save();

      Names.Add(themeName);
    }

    public string[] GetExsistingSchemes() {
      return Names.ToArray();
    }

    /// <summary>
    /// Checks only the in-memory name list, with a case-sensitive match; empty names never exist.
    /// </summary>
    public bool Exists(string name) {
      if (string.IsNullOrEmpty(name))
        return false;

      return Names.Contains(name);
    }

    public static bool IsReservedSchemeName(string name) {
      return ColorSchemeNames.IsDefaultScheme(name) || ColorSchemeNames.IsLightScheme(name) || ColorSchemeNames.IsDarkScheme(name);
    }
    #endregion

    #region Exposed
    /// <summary>
    /// Returns the live list, so callers see later additions and removals.
    /// </summary>
    public IEnumerable<string> ExsistingThemes { get { return Names; } }

    /// <summary>
    /// Example: with adjusting on under Visual Studio 2012 or later with the dark theme, this
    /// returns DarkThemeName. With adjusting off and an empty field, it stores and returns
    /// "Default".
    /// </summary>
    public string ActiveThemeName {
      get {

        if (_AdjustToVSTheme) {
          if (VSSupportDarkTheme && CodeRush.VSSettings.IsDarkThemeEnabled())
            return DarkThemeName;
          else
            return LightThemeName;
        }

        if (!string.IsNullOrEmpty(_ActiveThemeName))
          return _ActiveThemeName;

        _ActiveThemeName = "Default";

        return _ActiveThemeName;
      }
    }

    public static string DefaultThemeName { get { return "Default"; } }
    public static string DefaultDarkThemeName { get { return "Dark"; } }
    public static string DefaultLightThemeName { get { return "Light"; } }

    /// <summary>
    /// Loads the scheme for the resolved name on first access; the result can still be null if
    /// loading leaves it unset.
    /// </summary>
    public ColorSettingOptScheme ActiveTheme {
      get {
        if (_ActiveTheme == null)
          LoadActiveTheme(CodeRush.Color.ColorSettingGroups);

        return _ActiveTheme;
      }
    }

    public bool IsActiveThemeLoaded { get { return _ActiveTheme != null; } }

    public string LastFocusedGroup {
      get { return _LastFocusedGroup; }
      set { _LastFocusedGroup = value; }
    }

    public string LastFocusedSetting {
      get { return _LastFocusedSetting; }
      set { _LastFocusedSetting = value; }
    }

    public bool AdjustToVSTheme {
      get { return _AdjustToVSTheme; }
      set {
        if (_AdjustToVSTheme == value)
          return;

        // When adjusting is turned off, the name of the scheme in use (for example the dark one)
        // is copied into the field, so it stays active as the manual choice.
        if (_AdjustToVSTheme && _ActiveTheme != null && _ActiveThemeName != _ActiveTheme.Name)
          _ActiveThemeName = _ActiveTheme.Name;

        _AdjustToVSTheme = value;
      }
    }

    /// <summary>
    /// Falls back to "Default" when the stored name is not a known scheme, for example after that
    /// scheme was deleted.
    /// </summary>
    public string DarkThemeName {
      get {
        if (Exists(_DarkThemeName))
          return _DarkThemeName;

        return "Default";
      }
      set { _DarkThemeName = value; }
    }

    public string LightThemeName {
      get {
        if (Exists(_LightThemeName))
          return _LightThemeName;

        return "Default";
      }
      set { _LightThemeName = value; }
    }
    #endregion

    #region Set
    /// <summary>
    /// Selects or creates the scheme through AddNew, then loads it unless a scheme with the
    /// resolved name is already loaded.
    /// </summary>
    public void SetActiveTheme(string name, IEnumerable<ColorSettingGroup> groups) {
      if (string.IsNullOrEmpty(name))
        return;

      AddNew(name);
      LoadActiveTheme(groups);
    }
    #endregion
  }
}
