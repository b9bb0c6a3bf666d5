/*
 * Exported through MEF as an options page type provider, it registers UserInfoOptionsPage as an
 * options page.
 */
using DevExpress.CodeRush.Foundation.Options;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.SystemPlugins.UserInfo {
  [Export(typeof(IOptionsPageTypeProvider))]
  public class UserInfoOptionPageTypeProvider : IOptionsPageTypeProvider {
    public OptionsPageType[] GetOptionPageTypes() {
      return OptionsPageType.FromTypes(typeof(UserInfoOptionsPage));
    }
  }
}
