/*
 * Declares the application-level theme management options, holding one persisted Enabled flag that
 * defaults to true and is read by the theme plug-in.
 */
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.SystemPlugins.ThemeManager {
  [OptionsContainer(CategoryName, PageName, ContainerType.Application)]
  public class ThemeManagerOptions : OptionsContainer {
    public const string CategoryName = "";
    public const string PageName = "Theme Management";
    [Option, OptionDefaultValue(true, OptionFlags.Neutral)]
    public bool Enabled {
      get { return GetProperty(() => Enabled); }
      set { SetProperty(() => Enabled, value); }
    }
  }
}
