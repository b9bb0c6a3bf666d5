/*
 * Exports a string provider named GetUserInfo that takes one Key parameter and returns the value
 * of the matching custom user info entry through the imported IUserInfoService.
 */
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Parameters;
using DevExpress.CodeRush.Foundation.Strings;
using DevExpress.CodeRush.Foundation.Templates;
using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.SystemPlugins.UserInfo.Strings {
  [ExportStringProvider]
  public class GetUserInfoStringProvider : DefaultStringProvider {
    const string StrGetUserInfo = "GetUserInfo";
    const string StrDescription = "Returns custom user information with the specified key.";
    [Import]
    public IUserInfoService UserInfoService { get; set; }
    public override ParameterCollection GetParameters() {
      ParameterCollection parameters = new ParameterCollection();
      // Declares the single Key parameter that GetString reads back by name.
      parameters.DefineParameter("Key", "", String.Empty, false);
      return parameters;
    }
    public override string GetString(IProviderContext context, ParameterCollection parameters) {
      // Without an imported service the provider returns an empty string.
      if(UserInfoService == null)
        return String.Empty;
      string key = parameters.GetString("Key");
      // A missing or empty key returns empty without querying the service at all.
      if(String.IsNullOrEmpty(key))
        return String.Empty;
      // UserInfoService returns an empty string when no entry has exactly this key, since the
      // comparison is case-sensitive.
      return UserInfoService.GetUserInfoValue(key);
    }
    public override string Name {
      get { return StrGetUserInfo; }
    }
    public override string Description {
      get { return StrDescription; }
    }
    public override string Language {
      get { return String.Empty; }
    }

  }
}
