/*
 * Exports a parameterless string provider named GetUserLastName that returns the last name stored
 * in the user info options by delegating to the imported IUserInfoService.
 */
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Parameters;
using DevExpress.CodeRush.Foundation.Strings;
using DevExpress.CodeRush.Foundation.Templates;
using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.SystemPlugins.UserInfo.Strings {
  [ExportStringProvider]
  public class GetUserLastNameStringProvider : DefaultStringProvider {
    const string StrGetUserFirstName = "GetUserLastName";
    const string StrDescription = "Returns user last name.";
    [Import]
    public IUserInfoService UserInfoService { get; set; }
    public override ParameterCollection GetParameters() {
      return new ParameterCollection();
    }
    public override string GetString(IProviderContext context, ParameterCollection parameters) {
      // Without an imported service the provider returns an empty string instead of throwing.
      if(UserInfoService == null)
        return String.Empty;
      // UserInfoService looks up the "Last Name" entry and returns empty when that entry is
      // absent.
      return UserInfoService.GetUserLastName();
    }
    public override string Name {
      get { return StrGetUserFirstName; }
    }
    public override string Description {
      get { return StrDescription; }
    }
    public override string Language {
      get { return String.Empty; }
    }
  }
}
