/*
 * Holds the application-level user info options as a persisted collection of key/value entries,
 * with helpers that look up an entry by key and insert or update one.
 */
using DevExpress.CodeRush.Platform.Options;
using System.ComponentModel;

namespace DevExpress.CodeRush.SystemPlugins.UserInfo {
  [OptionsContainer(CategoryName, PageName, ContainerType.Application)]
  public class UserInfoOptions : OptionsContainer {
    public const string CategoryName = "IDE";
    public const string PageName = "User Info";
    public UserInfoEntry FindEntry(string key) {
      if(Entries == null)
        return null;
      foreach(UserInfoEntry entry in Entries) {
        // Keys are compared with case-sensitive ordinal equality, and when keys repeat the first
        // match wins.
        if(entry.Key == key)
          return entry;
      }
      return null;
    }
    public void SetEntryValue(string key, string value) {
      UserInfoEntry entry = FindEntry(key);
      // A missing key appends a new entry, and the collection is created first if none was stored.
      if(entry == null) {
        entry = new UserInfoEntry();
        if(Entries == null)
          Entries = new UserInfoEntryCollection();
        Entries.Add(entry);
      }
      entry.Key = key;
      entry.Value = value;
    }
    [Option]
    public UserInfoEntryCollection Entries {
      get { return GetProperty(() => Entries); }
      set { SetProperty(() => Entries, value); }
    }
    /// <summary>
    /// Hidden from property browsing; it reports 0 when no collection exists.
    /// </summary>
    [Browsable(false)]
    public int EntryCount {
      get { return Entries == null ? 0 : Entries.Count; }
    }
  }
}
