/*
 * Holds the test runner window's settings and keeps each one under its own key in the "ToolWindow"
 * section of the storage that OptUnitTestService.Storage returns. Load and Save each take that
 * storage in a using block, so it is disposed once the batch of reads or writes ends. Color
 * settings are handled apart from them: they are created lazily by Colors or RegisterColorSettings
 * and are not read or written by Load or Save.
 */
using Microsoft.Win32;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.VSCore;
using DevExpress.CodeRush.Interop;
using EnvDTE;
using DevExpress.ZenmeRix.Platform;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core.Testing;

namespace CR_UnitTestRunner {
  public class TestRunnerWindowOptions {
    private const string STR_ToolWindow = "ToolWindow";
    private const string STR_DetailsInTreeView = "DetailsInTreeView";
    private const string STR_HideFilterLabel = "HideFilterLabel";
    private const string STR_SilverlightDebugger = "SilverlightDebugger";
    private const string STR_ShowStackOnlyIfFileExists = "ShowStackOnlyIfFileExists";
    private bool _DetailsInTreeView;
    private bool _UseSilverlightDebugger;
    private bool _HideFilterLabel;
    private bool _ShowStackOnlyIfFileExists;
    private const string STR_DetailsZoom = "DetailsZoom";
    private const string STR_DataView = "DataView";
    private const string STR_DockSide = "DockSide";
    private const string STR_DataViewWidth = "DataViewWidth";
    private const string STR_DataViewHeight = "DataViewHeight";
    private const string STR_DetailsShowPassed = "DetailsShowPassed";
    private const string STR_DetailsShowIgnored = "DetailsShowIgnored";
    private const string STR_DetailsShowFailed = "DetailsShowFailed";
    private const string STR_TreeGroupType = "TreeGroupType";
    private const string STR_GotoTestOnDoubleClick = "GotoTestOnDoubleClick";
    private bool _DetailsShowPassed;
    private bool _DetailsShowIgnored;
    private bool _DetailsShowFailed;
    private int _DetailsZoom;
    private bool _GotoTestOnDoubleClick;
    private WindowColorSettings _ColorSettings;
    private TreeGroupingType _GroupType;

    public void Load() {
      using (DecoupledStorage storage = OptUnitTestService.Storage) {
        // The last argument of each Read call is its fallback value: the details filters show
        // ignored and failed tests but not passed ones, zoom is 100, and grouping is by project.
        _DetailsInTreeView = storage.ReadBoolean(STR_ToolWindow, STR_DetailsInTreeView, false);
        _HideFilterLabel = storage.ReadBoolean(STR_ToolWindow, STR_HideFilterLabel, false);
        _UseSilverlightDebugger = storage.ReadBoolean(STR_ToolWindow, STR_SilverlightDebugger, false);
        _ShowStackOnlyIfFileExists = storage.ReadBoolean(STR_ToolWindow, STR_ShowStackOnlyIfFileExists, false);

        _DetailsShowPassed = storage.ReadBoolean(STR_ToolWindow, STR_DetailsShowPassed, false);
        _DetailsShowIgnored = storage.ReadBoolean(STR_ToolWindow, STR_DetailsShowIgnored, true);
        _DetailsShowFailed = storage.ReadBoolean(STR_ToolWindow, STR_DetailsShowFailed, true);
        _DetailsZoom = storage.ReadInt32(STR_ToolWindow, STR_DetailsZoom, 100);

        _GroupType = storage.ReadEnum(STR_ToolWindow, STR_TreeGroupType, TreeGroupingType.Project);
        _GotoTestOnDoubleClick = storage.ReadBoolean(STR_ToolWindow, STR_GotoTestOnDoubleClick, false);
        // These two keys are literal strings rather than constants, so Save must spell them the
        // same way for the values to round-trip.
        DetailsVisibility = storage.ReadInt32(STR_ToolWindow, "DetailsVisibility", 0);
        DetailsPosition = storage.ReadInt32(STR_ToolWindow, "DetailsPosition", 0);
      }
    }
    /// <summary>
    /// Writes the same twelve keys that Load reads, in the same section, so a Save followed by a
    /// Load restores every value held here; colors are not written.
    /// </summary>
    public void Save() {
      using (DecoupledStorage storage = OptUnitTestService.Storage) {
        storage.WriteBoolean(STR_ToolWindow, STR_DetailsInTreeView, _DetailsInTreeView);
        storage.WriteBoolean(STR_ToolWindow, STR_HideFilterLabel, _HideFilterLabel);
        storage.WriteBoolean(STR_ToolWindow, STR_SilverlightDebugger, _UseSilverlightDebugger);
        storage.WriteBoolean(STR_ToolWindow, STR_ShowStackOnlyIfFileExists, _ShowStackOnlyIfFileExists);
        storage.WriteBoolean(STR_ToolWindow, STR_DetailsShowPassed, _DetailsShowPassed);
        storage.WriteBoolean(STR_ToolWindow, STR_DetailsShowIgnored, _DetailsShowIgnored);
        storage.WriteBoolean(STR_ToolWindow, STR_DetailsShowFailed, _DetailsShowFailed);
        storage.WriteInt32(STR_ToolWindow, STR_DetailsZoom, _DetailsZoom);
        storage.WriteEnum(STR_ToolWindow, STR_TreeGroupType, _GroupType);
        storage.WriteBoolean(STR_ToolWindow, STR_GotoTestOnDoubleClick, _GotoTestOnDoubleClick);
        storage.WriteInt32(STR_ToolWindow, "DetailsVisibility", DetailsVisibility);
        storage.WriteInt32(STR_ToolWindow, "DetailsPosition", DetailsPosition);
      }
    }
    /// <summary>
    /// Resets only the color settings and the double-click option; the other fields keep their
    /// current values. Going through Colors here may first create the color settings object.
    /// </summary>
    public void SetDefault() {
      Colors.RestoreDefaults();
      _GotoTestOnDoubleClick = false;
    }

    public bool DetailsInTreeView {
      get { return _DetailsInTreeView; }
      set { _DetailsInTreeView = value;}
    }
    public bool UseSilverlightDebugger {
      get { return _UseSilverlightDebugger; }
      set { _UseSilverlightDebugger = value; }
    }
    public bool HideFilterLabel {
      get { return _HideFilterLabel; }
      set { _HideFilterLabel = value; }
    }
    public bool ShowStackOnlyIfFileExists {
      get { return _ShowStackOnlyIfFileExists; }
      set { _ShowStackOnlyIfFileExists = value; }
    }
    public bool DetailsShowPassed {
      get { return _DetailsShowPassed; }
      set { _DetailsShowPassed = value; }
    }
    public bool DetailsShowIgnored {
      get { return _DetailsShowIgnored; }
      set { _DetailsShowIgnored = value; }
    }
    public bool DetailsShowFailed {
      get { return _DetailsShowFailed; }
      set { _DetailsShowFailed = value; }
    }
    public int DetailsZoom {
      get { return _DetailsZoom; }
      set { _DetailsZoom = value; }
    }
    /// <summary>
    /// Creates and registers a color settings group just once. A second call does nothing. So does
    /// a call made after Colors has already filled the field, and then RegisterExtension is never
    /// called.
    /// </summary>
    public void RegisterColorSettings() {
      if (_ColorSettings != null)
        return;
      _ColorSettings = new WindowColorSettings();
      _ColorSettings.RegisterExtension();
    }
    /// <summary>
    /// Returns the cached group if there is one. Otherwise, once CodeRush is initialized and has a
    /// color service, it looks up the group registered under the options page name. If that lookup
    /// yields nothing or another type, the as cast gives null and a fresh unregistered
    /// WindowColorSettings is used. Whatever is chosen is cached, so later calls return the same
    /// object.
    /// </summary>
    public WindowColorSettings Colors {
      get {
        if (_ColorSettings != null)
          return _ColorSettings;
        if (_ColorSettings == null && CodeRush.Initialized && CodeRush.Color != null) {
          _ColorSettings = CodeRush.Color.GetColorSettingGroup(OptTestRunnerWindow.GetPageName()) as WindowColorSettings;
        }
        if (_ColorSettings == null)
          _ColorSettings = new WindowColorSettings();
        return _ColorSettings;
      }
    }
    public TreeGroupingType GroupType {
      get { return _GroupType; }
      set { _GroupType = value; }
    }
    public bool GotoTestOnDoubleClick {
      get { return _GotoTestOnDoubleClick; }
      set { _GotoTestOnDoubleClick = value; }
    }
    /// <summary>
    /// Plain auto-properties; Load sets them to 0 when their keys are absent.
    /// </summary>
    public int DetailsVisibility { get; set; }
    public int DetailsPosition { get; set; }
  }

}
