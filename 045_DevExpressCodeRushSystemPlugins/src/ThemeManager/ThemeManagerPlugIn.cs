/*
 * Keeps the shared UIThemeHolder active theme in step with the IDE color theme. On initialization
 * it listens for IDE theme changes. When the Enabled option is on, it also registers three themes
 * and applies the one that matches the current IDE theme. A theme is chosen first by comparing the
 * IDE theme GUID with three known GUIDs, then by searching the theme name for "Dark" or "Blue",
 * and otherwise Light is used. Options load lazily on first access, which also subscribes to
 * option changes, so toggling Enabled re-applies a theme or falls back to Light.
 */
using DevExpress.CodeRush.Engine;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.Wpf;
using DevExpress.Xpf.Core;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace DevExpress.CodeRush.SystemPlugins.ThemeManager {
  public class ThemeManagerPlugIn: StandardPlugIn {
    /// <summary>
    /// Known IDE color theme GUIDs; TrySetThemeByGuid maps each one to the VS2017 theme with the
    /// same color name.
    /// </summary>
    internal static readonly Guid ThemeGuidBlue = Guid.Parse("{a4d6a176-b948-4b29-8c66-53c97a1ed7d0}");
    internal static readonly Guid ThemeGuidDark = Guid.Parse("{1ded0138-47ce-435e-84ef-9ec1f439b749}");
    internal static readonly Guid ThemeGuidLight = Guid.Parse("{de3dbbcd-f642-433c-8353-8f1df4370aba}");

    ThemeManagerOptions options;
    [Import]
    internal IOptionsStorageService OptionsService { get; set; }
    [Import]
    internal IVsServices VsServices { get; set; }
    [Import]
    internal IVSEvents VSEvents { get; set; }
    public override void InitializePlugIn() {
      base.InitializePlugIn();
      VSEvents.ThemeChanged += ehThemeChanged;
      // Reading Options here runs InitOptions, so the option-change subscription is made on this
      // first use.
      if (Options.Enabled) { 
        RegisterThemes();
        SetTheme(VsServices.CurrentColorThemeName, VsServices.CurrentColorThemeGuid);
      }
    }

    public override void FinalizePlugIn() {
      VSEvents.ThemeChanged -= ehThemeChanged;
      // The OptionsChanged subscription is made only when options are loaded, so a non-null cache
      // is the sign that it must be detached.
      if(options != null)
        OptionsService.OptionsChanged -= ehOptionsChanged;
      base.FinalizePlugIn();
    }

    internal ThemeManagerOptions Options {
      get {
        if(options != null)
          return options;
        InitOptions();
        return options;
      }
    }
    protected virtual void RegisterThemes() {
      RegisterThemeCore("VS2017Blue");
      RegisterThemeCore("VS2017Dark");
      RegisterThemeCore("VS2017Light");
    }

    protected virtual void RegisterThemeCore(string themeName) {
      // Skipping themes that are already registered makes repeated calls harmless, such as the one
      // from ehOptionsChanged.
      if(Theme.FindTheme(themeName) != null)
        return;
      Theme.RegisterTheme(new Theme(themeName, $"DevExpress.Xpf.Themes.{themeName}.v15.3, Version=15.3.127.127, Culture=neutral, PublicKeyToken=79868b8147b5eae4", "Standard Themes", null, null)
      {
        AssemblyName = $"DevExpress.Xpf.Themes.{themeName}.v15.3, Version=15.3.127.127, Culture=neutral, PublicKeyToken=79868b8147b5eae4"
      });
    }

    /// <summary>
    /// With no arguments the GUID is default and matches none of the known GUIDs, so the name path
    /// falls back to the IDE's current theme name.
    /// </summary>
    void SetTheme(string themeName = null, Guid themeGuid = default(Guid)) {
      if(!TrySetThemeByGuid(themeGuid))
        SetThemeByName(themeName);
    }

    private bool TrySetThemeByGuid(Guid themeGuid) {
      if(themeGuid.Equals(ThemeGuidDark)) {
        UIThemeHolder.Instance.ActiveTheme = "VS2017Dark";
        return true;
      }
      if(themeGuid.Equals(ThemeGuidBlue)) {
        UIThemeHolder.Instance.ActiveTheme = "VS2017Blue";
        return true;
      }
      if(themeGuid.Equals(ThemeGuidLight)) {
        UIThemeHolder.Instance.ActiveTheme = "VS2017Light";
        return true;
      }
      return false;
    }

    private void SetThemeByName(string themeName) {
      if(string.IsNullOrEmpty(themeName))
        themeName = VsServices.CurrentColorThemeName;
      // This is a case-sensitive substring test with Dark checked before Blue; for example,
      // "VS2017Light" contains neither and yields VS2017Light.
      if(themeName.Contains("Dark"))
        UIThemeHolder.Instance.ActiveTheme = "VS2017Dark";
      else if(themeName.Contains("Blue"))
        UIThemeHolder.Instance.ActiveTheme = "VS2017Blue";
      else
        UIThemeHolder.Instance.ActiveTheme = "VS2017Light";
    }

    void InitOptions() {
      if(options != null)
        return;
      if(OptionsService == null) {
        Platform.Diagnostics.Log.SendErrorWithStackTrace("Options service is null.");
        return;
      }
      // The null check above means the handler is attached at most once, just before the options
      // are first loaded.
      OptionsService.OptionsChanged += ehOptionsChanged;
      options = OptionsService.GetOptions<ThemeManagerOptions>(OptionFlags.Neutral);
    }
    void ehOptionsChanged(object sender, DevExpress.CodeRush.Platform.Options.OptionsChangedEventArgs args) {
      if(!args.Contains<ThemeManagerOptions>())
        return;
      // The options carried by the event replace the cached instance, so later reads of Options
      // see the new values.
      options = args.Get<ThemeManagerOptions>();
      string[] changedProperties = options.GetChangedProperties();
      // Changes that do not touch Enabled leave the current theme unchanged.
      if(changedProperties == null || !changedProperties.Contains(nameof(options.Enabled)))
        return;
      RegisterThemes();
      // When enabled, SetTheme() re-reads the IDE theme name; when disabled, "VS2017Light" is
      // passed with a default GUID, so SetThemeByName picks Light.
      if(options.Enabled)
        SetTheme();
      else
        SetTheme("VS2017Light");
    }
    void ehThemeChanged(ThemeChangedEventArgs ea) {
      // IDE theme switches are ignored while the option is off, though the handler stays
      // subscribed.
      if (Options.Enabled)
        SetTheme(ea.CurrentThemeName, ea.CurrentThemeGuid);
    }
  }
}
