/*
 * Exports a parameterless string provider named GetUserRegistrationEmail that returns the
 * registration email, which the imported IUserInfoService reads from the registry instead of from
 * the options.
 */
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Parameters;
using DevExpress.CodeRush.Foundation.Strings;
using DevExpress.CodeRush.Foundation.Templates;
using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.SystemPlugins.UserInfo.Strings {
  [ExportStringProvider]
  public class GetUserRegistrationEmailStringProvider : DefaultStringProvider {
    const string StrGetUserRegistrationEmail = "GetUserRegistrationEmail";
    const string StrDescription = "Returns user registration email used to register Contoso products.";
    [Import]
    public IUserInfoService UserInfoService { get; set; }
    public override ParameterCollection GetParameters() {
      return new ParameterCollection();
    }
    public override string GetString(IProviderContext context, ParameterCollection parameters) {
      // Without an imported service the provider returns an empty string.
      if(UserInfoService == null)
        return String.Empty;
      // UserInfoService returns null when the registry value is missing or is not a string, so
      // this result can be null.
      return UserInfoService.GetUserRegistrationEmail();
    }
    public override string Name {
      get { return StrGetUserRegistrationEmail; }
    }
    public override string Description {
      get { return StrDescription; }
    }
    public override string Language {
      get { return String.Empty; }
    }
  }
}
