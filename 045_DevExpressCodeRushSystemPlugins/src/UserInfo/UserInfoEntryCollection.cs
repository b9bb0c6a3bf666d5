/*
 * An observable collection of user info key/value entries that raises change notifications when
 * entries are added or removed.
 */
using System.Collections.ObjectModel;

namespace DevExpress.CodeRush.SystemPlugins.UserInfo {
  public class UserInfoEntryCollection : ObservableCollection<UserInfoEntry> {
  }
}
