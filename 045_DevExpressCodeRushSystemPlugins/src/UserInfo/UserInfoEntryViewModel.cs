/*
 * Wraps one UserInfoEntry for the list UI; the parameterless constructor creates a fresh entry
 * with an empty Key and Value.
 */
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.SystemPlugins.UserInfo {
  public class UserInfoEntryViewModel : ViewModelBase {
    UserInfoEntry entry;
    public UserInfoEntryViewModel() {
      this.entry = new UserInfoEntry() { Key = "", Value = "" };
    }
    public UserInfoEntryViewModel(UserInfoEntry entry) {
      this.entry = entry;
    }

    public UserInfoEntry Entry {
      get { return entry; }
    }
  }
}
