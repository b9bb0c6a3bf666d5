/*
 * Gives the options system one page type, ThemeManagerOptionsPage, so the theme management
 * settings show up as an options page.
 */
using DevExpress.CodeRush.Foundation.Options;

namespace DevExpress.CodeRush.SystemPlugins.ThemeManager {
  public class ThemeManagerOptionsPageTypeProvider : IOptionsPageTypeProvider {
    public OptionsPageType[] GetOptionPageTypes() {
      return OptionsPageType.FromTypes(typeof(ThemeManagerOptionsPage));
    }
  }
}
