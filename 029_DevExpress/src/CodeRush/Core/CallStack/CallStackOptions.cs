/*
 * Holds call stack display settings: four option flags and a lazily obtained color settings group.
 */
using System.Xml.Serialization;

namespace DevExpress.CodeRush.Core.CallStack {
  public class CallStackOptions {
    public const string STR_PageName = "Call Stack";
    public const string STR_PageCategory = "Editor\\Painting";
        
    private CallStackColorSettings _ColorSettings;

    /// <summary>
    /// Restores defaults on the cached color group, which is created first if needed.
    /// </summary>
    public void SetDefaults() {
      CallStackColors.RestoreDefaults();
    }
    #region Properties
    /// <summary>
    /// The first read takes the "Call Stack" color group from CodeRush when CodeRush is
    /// initialized, and otherwise creates a default group. Whichever instance is obtained first is
    /// cached and returned on every later read.
    /// </summary>
    public CallStackColorSettings CallStackColors {
      get {
        if (_ColorSettings != null)
          return _ColorSettings;

        if (_ColorSettings == null && CodeRush.Initialized && CodeRush.Color != null)
          _ColorSettings = CodeRush.Color.GetColorSettingGroup(STR_PageName) as CallStackColorSettings;

        if (_ColorSettings == null)
            _ColorSettings = new CallStackColorSettings();

        return _ColorSettings;
      }
    }
    public bool CompactRecurrentStackLines {
      get;
      set;
    }
    public bool OutlineLines {
      get;
      set;
    }
    public bool ShowStackLineOnlyIfFileExists {
      get;
      set;
    }
    public bool ShowStackInTreeView {
      get;
      set;
    }
    #endregion
  }
}
