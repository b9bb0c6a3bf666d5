using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.SystemPlugins.ThemeManager {
  /// <summary>
  /// The Theme Management page of the options dialog: whether the engine's windows follow the IDE's colour theme.
  /// </summary>
  [RegisterOptionsPage(ThemeManagerOptions.CategoryName, ThemeManagerOptions.PageName)]
  public class ThemeManagerOptionsPage : OptionsPage {
    public ThemeManagerOptionsPage() {
      Description = "Keeps the theme of CodeRush windows in line with the IDE's colour theme.";
      var enabled = new CheckBox { Content = "Follow the IDE's colour theme" };
      enabled.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(ThemeManagerOptions.Enabled)));
      Content = enabled;
    }
    protected override OptionsContainer LoadOptions() {
      return LoadOptions<ThemeManagerOptions>();
    }
  }
}
