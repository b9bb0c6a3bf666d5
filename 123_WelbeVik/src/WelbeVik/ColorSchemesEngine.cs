/*
 * Keeps the CodeRush color setting groups in line with the active color theme. On initialization
 * it registers itself as the color schemes engine and subscribes to Visual Studio theme changes
 * and to option changes; finalization undoes each of these. Themes load lazily on first use of
 * Themes, and any of the three default themes that is missing is created. Applying a theme wraps
 * every group in BeginChange and EndChange, while _Updating blocks re-entry and makes Save ignore
 * the writes that the application itself causes.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using System.Collections.Generic;

namespace WelbeVik {
  public class ColorSchemesEngine : StandardPlugIn, IColorSchemesEngine {
    ColorSchemes _Themes;
    bool _Updating;
    /// <summary>
    /// Set in InitializePlugIn and cleared in FinalizePlugIn, so Instance is null outside that
    /// span.
    /// </summary>
    static ColorSchemesEngine _Instance;

    public ColorSchemesEngine() {
      InitializeComponent();
    }

    public override void InitializePlugIn() {
      // Assigned before base initialization, so Instance is already set while
      // base.InitializePlugIn runs.
      _Instance = this;
      base.InitializePlugIn();
      SkinHelper.ApplySkin();
      if (CodeRush.Interfaces != null)
        CodeRush.Interfaces.RegisterColorSchemesEngine(this);
      if (CodeRush.VSSettings != null)
        CodeRush.VSSettings.VSThemeChanged += VSSettings_VSThemeChanged;
      EventNexus.OptionsChanged += ehOptionsChanged;
    }

    public override void FinalizePlugIn() {
      if (CodeRush.Interfaces != null)
        CodeRush.Interfaces.UnRegisterColorSchemesEngine();
      if (CodeRush.VSSettings != null)
        CodeRush.VSSettings.VSThemeChanged -= VSSettings_VSThemeChanged;
      EventNexus.OptionsChanged -= ehOptionsChanged;
      base.FinalizePlugIn();
      _Instance = null;
    }

    /// <summary>
    /// The Initializing flag is set before BeginChange; EndChanges calls EndChange first and only
    /// then resets the flag to false.
    /// </summary>
    void BeginChanges(IEnumerable<ColorSettingGroup> groups, bool initializing) {
      if (groups == null)
        return;
      foreach (ColorSettingGroup group in groups) {
        group.Initializing = initializing;
        group.BeginChange();
      }
    }

    void EndChanges(IEnumerable<ColorSettingGroup> groups) {
      if (groups == null)
        return;
      foreach (ColorSettingGroup group in groups) {
        group.EndChange();
        group.Initializing = false;
      }
    }
    
    ColorSchemes LoadThemes() {
      ColorSchemes result = new ColorSchemes();
      result.Load();
      bool isChanged = false;
      // Each missing default theme is collected on its own. The existing themes are collected
      // again only when at least one default theme was added.
      if (!result.Exists(ColorSchemes.DefaultThemeName)) {
        result.CollectDefaultTheme(ColorSchemes.DefaultThemeName);
        isChanged = true;
      }
      if (!result.Exists(ColorSchemes.DefaultDarkThemeName)) {
        result.CollectDefaultTheme(ColorSchemes.DefaultDarkThemeName);
        isChanged = true;
      }
      if (!result.Exists(ColorSchemes.DefaultLightThemeName)) {
        result.CollectDefaultTheme(ColorSchemes.DefaultLightThemeName);
        isChanged = true;
      }
      if (isChanged)
        result.CollectExistingThemes();
      return result;
    }

    void ChangeActiveThemeIfNeeded() {
      // With nothing loaded yet, InvalidateColorSettings goes through the Themes getter, which
      // loads the themes and applies the active one; AdjustToVSTheme is not consulted on this
      // path.
      if (_Themes == null) {
        InvalidateColorSettings(CodeRush.Color.ColorSettingGroups);
        return;
      }
      
      if (!_Themes.AdjustToVSTheme)
        return;

      // Switches and reapplies only when the loaded active theme's name differs from
      // ActiveThemeName.
      if ((_Themes.ActiveTheme != null) && (_Themes.ActiveTheme.Name != _Themes.ActiveThemeName)) {
        Themes.SetActiveTheme(_Themes.ActiveThemeName, CodeRush.Color.ColorSettingGroups);
        InvalidateColorSettings(CodeRush.Color.ColorSettingGroups);
      }
    }

    void InvalidateSettingsInternal(IEnumerable<ColorSettingGroup> groups, bool initializing) {
      // A theme application that triggers further invalidations returns here immediately instead
      // of recursing.
      if (_Updating)
        return;
      try {
        _Updating = true;
        BeginChanges(groups, initializing);
        // The nested finally blocks run EndChanges even if Apply throws, and the outer one always
        // clears _Updating.
        try {
          Themes.ActiveTheme.Apply(groups);
        } finally {
          EndChanges(groups);
        }
      } finally {
        _Updating = false;
      }
    }

    internal void ReloadAll() {
      // Clearing the cache makes the next access to Themes load everything again from storage.
      _Themes = null;
      LoadThemes();
      InvalidateSettingsInternal(CodeRush.Color.ColorSettingGroups, false);
    }
    
    
    #region IColorSchemesEngine Members

    /// <summary>
    /// Loaded on first access and cached until ReloadAll clears it.
    /// </summary>
    public ColorSchemes Themes {
      get {
        if (_Themes == null)
          _Themes = LoadThemes();
        return _Themes;
      }
    }

    public string ActiveScheme {
      get { return Themes.ActiveTheme.Name; }
    }

    public string ActiveThemeName {
      get { return Themes.ActiveThemeName; }
    }

    public void InvalidateColorSettings(IEnumerable<ColorSettingGroup> groups) {
      // Groups are marked as initializing while the active theme has not been loaded yet.
      InvalidateSettingsInternal(groups, !Themes.IsActiveThemeLoaded);
    }

    public void Save(ColorSetting setting) {
      // Changes made while a theme is being applied are not written back. Settings without a
      // parent group are skipped because the storage section is named after that group. Writes go
      // to the active theme's decoupled storage, which is disposed right after.
      if ((setting == null) || _Updating || setting.ParentGroup == null)
        return;
      ColorSettingOptItem item = ColorSettingOptItem.Create(setting);
      using (DecoupledStorage storage = Themes.ActiveTheme.GetDecoupledStorage())
        item.Save(storage);
    }

    public void Save(ColorSettingGroup group) {
      if (_Updating || group == null)
        return;
      ColorSettingOptGroup item = ColorSettingOptGroup.Create(group);
      using (DecoupledStorage storage = Themes.ActiveTheme.GetDecoupledStorage())
        item.Save(storage);
    }

    #endregion

    #region commmon

    public static ColorSchemesEngine Instance {
      get { return _Instance; }
    }

    void VSSettings_VSThemeChanged(object sender, EventArgs e) {
      SkinHelper.ApplySkin();
      ChangeActiveThemeIfNeeded();
    }

    void ehOptionsChanged(OptionsChangedEventArgs ea) {
      // Only option changes that request a full reload cause one; all others are ignored here.
      if (ea.OptionsPages.ReloadAll) 
        ReloadAll();
    }
    #endregion

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private void InitializeComponent() {
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion

    private System.ComponentModel.IContainer components;
  }
}
