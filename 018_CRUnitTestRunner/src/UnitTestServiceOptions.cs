/*
 * Holds the unit test service's global settings and persists them in the "Global" section of a
 * storage passed in by the caller. A nested table maps each test provider to a framework path.
 * Load, Save and Default each cover the same settings, and Default uses the same constants that
 * Load uses as fallbacks. The path table is loaded and saved after the global values: its count
 * goes in the Global section and its entries in a FrameworkPaths section.
 */
using System;
using System.Collections;
using System.IO;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;

using System.Drawing;

namespace CR_UnitTestRunner {
  public class UnitTestServiceOptions {
    private const bool BOOL_DefaultEnabled = true;
    private const bool BOOL_DefaultEnableTiles = true;
    private const bool BOOL_DefaultUseOutputWindow = true;
    private const bool BOOL_DefaultShowResultOnStatusBar = true;
    private const bool BOOL_DefaultClearAllBeforeRun = false;
    private const bool BOOL_DefaultProcessEveryTestStep = false;
    private const int INT_DefaultThreadsCount = 2;
    private const bool BOOL_DefaultHighlightError = true;
    private const bool BOOL_ForceX64 = false;
    private const bool BOOL_DefaultDisableBuild = false;
    private const bool BOOL_OutputSuppressIgnored = false;
    /// <summary>
    /// Default error highlight color: a mostly transparent red, alpha 50 of 255. It is a field
    /// rather than a const because a Color value cannot be declared const.
    /// </summary>
    private Color CLR_DefaultError = Color.FromArgb(50, 255, 0, 0);

    private const string STR_Global = "Global";
    private const string STR_Enabled = "Enabled";
    private const string STR_EnableTiles = "EnableTiles";
    private const string STR_UseOutputWindow = "UseOutputWindow";
    /// <summary>
    /// The ShowResultOnStatusBar setting is stored under this key, so changing the key string would
    /// leave already-saved values unread.
    /// </summary>
    private const string STR_ShowVSProgressBar = "ShowVSProgressBar";
    private const string STR_ClearAllBeforeRun = "ClearAllBeforeRun";
    private const string STR_ProcessEveryTestStep = "ProcessEveryTestStep";
    private const string STR_ThreadsCount = "ThreadsCount";
    private const string STR_HighlightErrorLine = "HighlightErrorLine";
    private const string STR_ErrorBackgroundColor = "ErrorBackgroundColor";
    private const string STR_ForceX64 = "ForceX64";
    private const string STR_DisableBuild = "DisableBuild";
    private const string STR_OutputSuppressIgnored = "OutputSuppressIgnored";

    private bool _Enabled;
    private bool _EnableTiles;
    private bool _UseOutputWindow;
    private bool _ShowResultOnStatusBar;
    private bool _ClearAllBeforeRun;
    private int _ThreadsCount;
    private bool _ProcessEveryTestStep;
    private bool _HighlightErrorLine;
    private Color _ErrorBackgroundColor;
    private bool _ForceX64;

    private FrameworkPathsStorage _FrameworkPaths = new FrameworkPathsStorage();

    /// <summary>
    /// A null storage makes Save a no-op, as it does Load.
    /// </summary>
    public void Save(DecoupledStorage storage) {
      if (storage == null)
        return;
      storage.WriteBoolean(STR_Global, STR_Enabled, _Enabled);
      storage.WriteBoolean(STR_Global, STR_EnableTiles, _EnableTiles);
      storage.WriteBoolean(STR_Global, STR_UseOutputWindow, _UseOutputWindow);
      storage.WriteBoolean(STR_Global, STR_ShowVSProgressBar, _ShowResultOnStatusBar);
      storage.WriteBoolean(STR_Global, STR_ClearAllBeforeRun, _ClearAllBeforeRun);
      storage.WriteInt32(STR_Global, STR_ThreadsCount, _ThreadsCount);
      storage.WriteBoolean(STR_Global, STR_ProcessEveryTestStep, _ProcessEveryTestStep);
      storage.WriteBoolean(STR_Global, STR_HighlightErrorLine, _HighlightErrorLine);
      storage.WriteColor(STR_Global, STR_ErrorBackgroundColor, _ErrorBackgroundColor);
      storage.WriteBoolean(STR_Global, STR_ForceX64, _ForceX64);
      storage.WriteBoolean(STR_Global, STR_DisableBuild, DisableBuild);
      storage.WriteBoolean(STR_Global, STR_OutputSuppressIgnored, OutputSuppressIgnored);
      FrameworkPaths.Save(storage);
    }
    public void Load(DecoupledStorage storage) {
      if (storage == null)
        return;
      _Enabled = storage.ReadBoolean(STR_Global, STR_Enabled, BOOL_DefaultEnabled);
      _EnableTiles = storage.ReadBoolean(STR_Global, STR_EnableTiles, BOOL_DefaultEnableTiles);
      _UseOutputWindow = storage.ReadBoolean(STR_Global, STR_UseOutputWindow, BOOL_DefaultUseOutputWindow);
      _ShowResultOnStatusBar = storage.ReadBoolean(STR_Global, STR_ShowVSProgressBar, BOOL_DefaultShowResultOnStatusBar);
      _ClearAllBeforeRun = storage.ReadBoolean(STR_Global, STR_ClearAllBeforeRun, BOOL_DefaultClearAllBeforeRun);
      // Any stored integer is taken unchanged; 2 is used when the key is absent.
      _ThreadsCount = storage.ReadInt32(STR_Global, STR_ThreadsCount, INT_DefaultThreadsCount);
      _ProcessEveryTestStep = storage.ReadBoolean(STR_Global, STR_ProcessEveryTestStep, BOOL_DefaultProcessEveryTestStep);
      _HighlightErrorLine = storage.ReadBoolean(STR_Global, STR_HighlightErrorLine, BOOL_DefaultHighlightError);
      _ErrorBackgroundColor = storage.ReadColor(STR_Global, STR_ErrorBackgroundColor, CLR_DefaultError);
      _ForceX64 = storage.ReadBoolean(STR_Global, STR_ForceX64, BOOL_ForceX64);
      DisableBuild = storage.ReadBoolean(STR_Global, STR_DisableBuild, BOOL_DefaultDisableBuild);
      OutputSuppressIgnored = storage.ReadBoolean(STR_Global, STR_OutputSuppressIgnored, BOOL_OutputSuppressIgnored);
      FrameworkPaths.Load(storage);
    }

    /// <summary>
    /// Restores every setting to Load's fallback values and empties the path table, but writes
    /// nothing; a caller must Save to persist the reset.
    /// </summary>
    public void Default() {
      _Enabled = BOOL_DefaultEnabled;
      _EnableTiles = BOOL_DefaultEnableTiles;
      _UseOutputWindow = BOOL_DefaultUseOutputWindow;
      _ShowResultOnStatusBar = BOOL_DefaultShowResultOnStatusBar;
      _ClearAllBeforeRun = BOOL_DefaultClearAllBeforeRun;
      _ThreadsCount = INT_DefaultThreadsCount;
      _ProcessEveryTestStep = BOOL_DefaultProcessEveryTestStep;
      _HighlightErrorLine = BOOL_DefaultHighlightError;
      _ErrorBackgroundColor = CLR_DefaultError;
      _ForceX64 = BOOL_ForceX64;
      DisableBuild = BOOL_DefaultDisableBuild;
      OutputSuppressIgnored = BOOL_OutputSuppressIgnored;
      _FrameworkPaths.Clear();
    }

    public bool Enabled {
      get { return _Enabled; }
      set { _Enabled = value; }
    }
    public bool EnableTiles {
      get { return _EnableTiles; }
      set { _EnableTiles = value; }
    }
    public bool UseOutputWindow {
      get { return _UseOutputWindow; }
      set { _UseOutputWindow = value; }
    }
    public bool ShowResultOnStatusBar {
      get { return _ShowResultOnStatusBar; }
      set { _ShowResultOnStatusBar = value; }
    }
    public bool ClearAllBeforeRun {
      get { return _ClearAllBeforeRun; }
      set { _ClearAllBeforeRun = value; }
    }
    public int ThreadsCount {
      get { return _ThreadsCount; }
      set { _ThreadsCount = value; }
    }
    public FrameworkPathsStorage FrameworkPaths {
      get { return _FrameworkPaths; }
    }
    public bool ProcessEveryTestStep {
      get { return _ProcessEveryTestStep; }
      set { _ProcessEveryTestStep = value; }
    }
    public bool HighlightErrorLine {
      get { return _HighlightErrorLine; }
      set { _HighlightErrorLine = value; }
    }
    public Color ErrorBackgroundColor {
      get { return _ErrorBackgroundColor; }
      set { _ErrorBackgroundColor = value; }
    }
    public bool ForceX64 {
      get { return _ForceX64; }
      set { _ForceX64 = value; }
    }
    public bool DisableBuild { get; set; }
    public bool OutputSuppressIgnored { get; set; }

    /// <summary>
    /// Maps a provider name to a framework folder path in a Hashtable, so each provider has at most
    /// one entry and a later assignment replaces the earlier one.
    /// </summary>
    public class FrameworkPathsStorage {
      private const string STR_FrameworkPathsCount = "FrameworkPathsCount";
      private const string STR_FrameworkPaths = "FrameworkPaths";
      private const string STR_Provider = "Provider";
      private const string STR_Path = "Path";
      private Hashtable _Table = new Hashtable();
      public void Load(DecoupledStorage storage) {
        if (storage == null)
          return;
        // Clearing first means entries removed since the last save do not survive a reload. Pairs
        // are read as Provider0/Path0, Provider1/Path1 and so on, up to count-1. A pair with
        // either half empty is skipped, and a repeated provider name keeps the last path read.
        _Table.Clear();
        int count = storage.ReadInt32(STR_Global, STR_FrameworkPathsCount, 0);
        for (int i = 0; i < count; i++) {
          string provider = storage.ReadString(STR_FrameworkPaths, STR_Provider + i, string.Empty);
          string path = storage.ReadString(STR_FrameworkPaths, STR_Path + i, string.Empty);
          if (!string.IsNullOrEmpty(provider) && !string.IsNullOrEmpty(path))
            _Table[provider] = path;
        }
      }
      public void Save(DecoupledStorage storage) {
        if (storage == null)
          return;
        // Indices follow the Hashtable's enumeration order, which is unspecified, so an entry may
        // get a different number from one save to the next; Load does not depend on it.
        storage.WriteInt32(STR_Global, STR_FrameworkPathsCount, _Table.Count);
        IDictionaryEnumerator e = _Table.GetEnumerator();
        int i = 0;
        while (e.MoveNext()) {
          storage.WriteString(STR_FrameworkPaths, STR_Provider + i, e.Key as string);
          storage.WriteString(STR_FrameworkPaths, STR_Path + i, e.Value as string);
          i++;
        }
      }
      public void Clear() {
        _Table.Clear();
      }
      public string this[string provider] {
        get { return _Table[provider] as string; }
        set { _Table[provider] = value; }
      }
      /// <summary>
      /// Looks up the provider by ProviderName, or by DisplayName when ProviderName is empty. A
      /// stored path is returned only if its folder still exists. Otherwise the provider's
      /// GetFrameworkPath result is returned, and cached when non-empty. If that result is empty,
      /// the stale entry stays and the empty result is returned.
      /// </summary>
      public string this[UnitTestProvider provider] {
        get {
          if (provider == null)
            return null;
          string name = provider.ProviderName;
          if (string.IsNullOrEmpty(name))
            name = provider.DisplayName;
          string result = _Table[name] as string;
          if (! string.IsNullOrEmpty(result) && Directory.Exists(result))
            return result;
          result = provider.GetFrameworkPath();
          if (!string.IsNullOrEmpty(result))
            _Table[name] = result;
          return result;
        }
        // Picks the name the same way as the getter so both reach the same entry; a null provider
        // is ignored.
        set {
          if (provider == null)
            return;
          string name = provider.ProviderName;
          if (string.IsNullOrEmpty(name))
            name = provider.DisplayName;
          _Table[name] = value;
        }
      }
    }
  }

}
