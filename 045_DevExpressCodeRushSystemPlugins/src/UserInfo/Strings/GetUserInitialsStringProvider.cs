/*
 * Exports a parameterless string provider named GetUserInitials that returns the user's initials,
 * built from the first and middle names by the imported IUserInfoService.
 */
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Parameters;
using DevExpress.CodeRush.Foundation.Strings;
using DevExpress.CodeRush.Foundation.Templates;
using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.SystemPlugins.UserInfo.Strings {
  [ExportStringProvider]
  public class GetUserInitialsStringProvider : DefaultStringProvider {
    const string StrGetUserInitials = "GetUserInitials";
    const string StrDescription = "Returns user initials.";
    [Import]
    public IUserInfoService UserInfoService { get; set; }
    public override ParameterCollection GetParameters() {
      return new ParameterCollection();
    }
    public override string GetString(IProviderContext context, ParameterCollection parameters) {
      // Without an imported service the provider returns an empty string.
      if(UserInfoService == null)
        return String.Empty;
      // UserInfoService gives "A.M." for a first name starting with A and a middle name starting
      // with M, and returns empty when no first name is set.
      return UserInfoService.GetUserInitials();
    }
    public override string Name {
      get { return StrGetUserInitials; }
    }
    public override string Description {
      get { return StrDescription; }
    }
    public override string Language {
      get { return String.Empty; }
    }
  }
}
