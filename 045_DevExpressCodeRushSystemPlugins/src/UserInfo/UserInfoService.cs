using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using System;
using System.ComponentModel.Composition;
#pragma warning disable 612, 618

namespace DevExpress.CodeRush.SystemPlugins.UserInfo {
  [Export(typeof(IUserInfoService))]
  public class UserInfoService : IUserInfoService {
    const string StrFirstName = "First Name";
    const string StrLastName = "Last Name";
    const string StrMiddleName = "Middle Name";
    const string StrEmail = "Email";

    const string StrIDEBaseRegKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\DevExpress\IDE Tools";
    const string StrUserEmail = "UserEMail";

    [Import]
    public IOptionsStorageService OptionsStorage { get; set; }
    /// <summary>
    /// This property is not imported; when it is left null, GetRegistryService falls back to the
    /// registry system's default service.
    /// </summary>
    public IRegistryService RegistryService { get; set; }
    IRegistryService GetRegistryService() {
      if(RegistryService != null)
        return RegistryService;
      return RegistrySystem.GetRegistryService();
    }
    static string GetValueByKey(UserInfoOptions options, string key)  {
      if(options == null)
        return String.Empty;
      UserInfoEntry entry = options.FindEntry(key);
      // Missing options or a missing key produce an empty string.
      if(entry == null)
        return String.Empty;
      return entry.Value;
    }
    public static string ReadRegistrationEmail(IRegistryService registry) {
      if(registry == null)
        return string.Empty;
      const string suffix = "v17.1";
      string devexpRegKey = StrIDEBaseRegKey + "\\" + suffix;
      var value = registry.ReadValue(devexpRegKey, StrUserEmail, null);
      var stringValue = value as string;
      // A missing value, or one that is not a string, returns null rather than an empty string.
      if(stringValue == null)
        return null;
      return stringValue;
    }
    public string GetUserInfoValue(string key) {
      // Without injected storage every lookup returns an empty string.
      if (OptionsStorage == null)
        return String.Empty;
      UserInfoOptions options = OptionsStorage.GetOptions<UserInfoOptions>(Platform.Options.OptionFlags.Neutral);
      return GetValueByKey(options, key);
    }
    public string GetUserFirstName() {
      return GetUserInfoValue(StrFirstName);
    }
    public string GetUserLastName() {
      return GetUserInfoValue(StrLastName);
    }
    public string GetUserMiddleName() {
      return GetUserInfoValue(StrMiddleName);
    }
    public string GetUserInitials() {
      string initials = "";
      string firstName = GetUserFirstName();
      // Only the first character of each name is used, each followed by a period. With no first
      // name the result is empty even when a middle name is set.
      if(!String.IsNullOrEmpty(firstName))
        initials += firstName[0] + ".";
      else
        return initials;
      string middleName = GetUserMiddleName();
      if(!String.IsNullOrEmpty(middleName))
        initials += middleName[0] + ".";
      return initials;
    }
    public string GetUserRegistrationEmail() {
      return ReadRegistrationEmail(GetRegistryService());
    }
  }
}
