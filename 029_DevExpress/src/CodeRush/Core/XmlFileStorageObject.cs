/*
 * Stores typed settings values for one DecoupledStorage in an in-memory Settings tree. Each read
 * and write is addressed by the owner's category, page and language plus a section and key. Values
 * are written as strings: numbers and dates in invariant culture, colors through GraphicUtilities,
 * and optionally URL-encoded text. Reads pass a default that Settings returns when the key is
 * absent. Changes stay in memory until WriteStorageData saves them, and the remaining methods
 * list, erase, delete and filter settings nodes and files.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Web;
using System.Xml;
using System.Xml.Serialization;


using DevExpress.CodeRush.Drawing;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;

using DevExpress.CodeRush.Core.Settings;

namespace DevExpress.CodeRush.Core {
  class XmlFileStorageObject : IStorageObject {
    public const string STR_Xml = ".xml";
    /// <summary>
    /// Supplies the category, page and language ID on every access, so changes to the owner
    /// redirect later reads and writes.
    /// </summary>
    DecoupledStorage _OwnerStorage;

    Settings.Settings _Settings;

    public XmlFileStorageObject(DecoupledStorage storage) {
      _OwnerStorage = storage;
      _Settings = new Settings.Settings();
    }

    public string ReadString(string section, string key, string defaultValue, bool encoded) {
      // When encoded, the stored default also goes through UrlDecode, so a default containing '+'
      // or '%' sequences comes back altered.
      string result = _Settings.Read(Category, Page, Language, section, key, defaultValue);
      if (encoded)
        result = HttpUtility.UrlDecode(result);
      return result;
    }

    public int ReadInt32(string section, string key, int defaultValue) {
      return _Settings.Read<int>(Category, Page, Language, section, key, defaultValue);
    }

    public Color ReadColor(string section, string key, Color defaultValue) {
      // The default is passed in string form, so a missing key still goes through StringToColor
      // and yields a color equal to the default.
      string DefaultStringValue = GraphicUtilities.ColorToString(defaultValue);
      string Value = _Settings.Read(Category, Page, Language, section, key, DefaultStringValue);
      if (Value == null)
        return defaultValue;
      try {
        return GraphicUtilities.StringToColor(Value);
      }
      catch {
        return defaultValue;
      }
    }

    public char ReadChar(string section, string key, char defaultValue) {
      return _Settings.Read<char>(Category, Page, Language, section, key, defaultValue);
    }

    public bool ReadBoolean(string section, string key, bool defaultValue) {
      return _Settings.Read<bool>(Category, Page, Language, section, key, defaultValue);
    }

    public System.DateTime ReadDateTime(string section, string key, System.DateTime defaultValue) {
      return _Settings.Read<System.DateTime>(Category, Page, Language, section, key, defaultValue);
    }

    public float ReadSingle(string section, string key, float defaultValue) {
      return _Settings.Read<float>(Category, Page, Language, section, key, defaultValue);
    }

    public double ReadDouble(string section, string key, double defaultValue) {
      return _Settings.Read<double>(Category, Page, Language, section, key, defaultValue);
    }

    public string[] ReadStrings(string section, string key, string[] defaultValue, bool encoded) {
      // A list is stored as a count key plus one key per item: key "Recent" with two items uses
      // "Recent_Count", "Recent_0" and "Recent_1".
      string countKey = key + "_Count";
      // With no stored count the count is 0, so the result is an empty array.
      int count = _Settings.Read<int>(Category, Page, Language, section, countKey, 0);
      string[] result = new string[count];
      for (int i = 0; i < count; i++) {
        countKey = String.Format("{0}_{1}", key, i);
        // A missing item reads as an empty string, so the array always has exactly count slots.
        string data = _Settings.Read(Category, Page, Language, section, countKey, string.Empty);
        result[i] = encoded ? HttpUtility.UrlDecode(data) : data;
      }
      return result;
    }

    public object ReadEnum(string section, string key, System.Type enumType, object defaultValue) {
      // defaultValue must not be null, because its ToString() supplies the stored default.
      string Value = _Settings.Read(Category, Page, Language, section, key, defaultValue.ToString());
      if (Value == null)
        return defaultValue;
      try {
        // Parse failures are logged through the owner and then replaced by the default, so callers
        // never see the exception.
        return CodeRush.Reflection.StringToEnum(enumType, Value);
      } catch (Exception e) {
        _OwnerStorage.LogReadException(section, key, e);
        return defaultValue;
      }
    }

    public XmlNode ReadXmlNode(string name) {
      // Looks only at the page's user XML list and returns the first node whose name matches, or
      // null if none does.
      List<DevExpress.CodeRush.Core.Settings.UserXmlNode> xmlData = _Settings.Categories[Category].Pages[Page].UserXmlData;
      foreach (UserXmlNode userXmlNode in xmlData)
        if (userXmlNode.Name == name)
          return userXmlNode.Data;

      return null;
    }

    public void WriteString(string section, string key, string value, bool encoded) {
      // URL-encoding lets arbitrary text survive as a setting value; ReadString and ReadStrings
      // reverse it only when called with encoded true.
      string SafeValue = encoded ? HttpUtility.UrlEncode(value) : value;
      _Settings.Write(Category, Page, Language, section, key, SafeValue);
    }

    public void WriteInt32(string section, string key, int value) {
      _Settings.Write(Category, Page, Language, section, key, System.Convert.ToString(value));
    }

    public void WriteColor(string section, string key, Color value) {
      string ColorValue = GraphicUtilities.ColorToString(value);
      _Settings.Write(Category, Page, Language, section, key, ColorValue);
    }

    public void WriteChar(string section, string key, char value) {
      _Settings.Write(Category, Page, Language, section, key, System.Convert.ToString(value));
    }

    public void WriteBoolean(string section, string key, bool value) {
      _Settings.Write(Category, Page, Language, section, key, System.Convert.ToString(value));
    }

    public void WriteDateTime(string section, string key, System.DateTime value) {
      // Invariant culture keeps the stored text independent of the user's locale, so 1.5 is always
      // written as "1.5" and not "1,5".
      string DateTime = value.ToString(CultureInfo.InvariantCulture);
      _Settings.Write(Category, Page, Language, section, key, DateTime);
    }

    public void WriteSingle(string section, string key, float value) {
      string Single = value.ToString(CultureInfo.InvariantCulture);
      _Settings.Write(Category, Page, Language, section, key, Single);
    }

    public void WriteDouble(string section, string key, double value) {
      string Double = value.ToString(CultureInfo.InvariantCulture);
      _Settings.Write(Category, Page, Language, section, key, Double);
    }

    public void WriteStrings(string section, string key, string[] value, bool encoded) {
      if (value == null)
        return;
      string countKey = key + "_Count";
      int count = value.Length;
      // The count is written before the items so ReadStrings knows how many indexed keys to fetch.
      _Settings.Write(Category, Page, Language, section, countKey, count.ToString());
      for (int i = 0; i < count; i++) {
        countKey = String.Format("{0}_{1}", key, i);
        string data = encoded ? HttpUtility.UrlEncode(value[i]) : value[i];
        _Settings.Write(Category, Page, Language, section, countKey, data);
      }
    }

    public void WriteEnum(string section, string key, object value) {
      // Enums are stored by their ToString() name, which ReadEnum turns back into a value with
      // StringToEnum.
      _Settings.Write(Category, Page, Language, section, key, value.ToString());
    }

    /// <summary>
    /// An empty category is stored under "*Root*", as Category maps it for ReadXmlNode too.
    /// </summary>
    public void WriteXmlNode(string name, XmlNode value) {
      string category = Category;
      if (string.IsNullOrEmpty(category))
        category = @"*Root*";

      List<UserXmlNode> userXmlNodes = _Settings.Categories[category].Pages[Page].UserXmlData;

      foreach (UserXmlNode userXmlNode in userXmlNodes)
        if (userXmlNode.Name == name) {
          // The break is required because removing from a List while enumerating it with foreach
          // would throw on the next iteration.
          userXmlNodes.Remove(userXmlNode);
          break;
        }

      UserXmlNode newNode = new UserXmlNode(name, value);
      // Replacing by removal and re-adding keeps one entry per name, and it moves the updated node
      // to the end of the list.
      userXmlNodes.Add(newNode);
    }

    public void FilterFiles(List<string> files) {
      if (files == null)
        return;
      // This local shadows the Language property and holds the raw language ID, not the name from
      // GetLanguageName.
      string Language = _OwnerStorage.LanguageID;
      // Walking backwards lets RemoveAt drop an entry without shifting the indexes still to be
      // visited.
      for (int i = files.Count - 1; i >= 0; i--) {
        // Each candidate file is loaded in full only to test whether it contains the owner's
        // language.
        Settings.Settings settings = SettingsManager.LoadFromFile(Category, Page, files[i]);
        if (!settings.HasLanguage(Language))
          files.RemoveAt(i);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string GetExtension(string languageID) {
      // The language ID is ignored; every language shares the single ".xml" extension.
      return DefaultExtension;
    }

    public string GetSettingsWritePath(string path) {
      return ZenmeRixPaths.GetInstance().GetSettingsWritePath(path);
    }

    public void Clear() {
      string LanguageName = DevExpress.CodeRush.Core.Settings.Settings.GetLanguageName(Language);
      // Clears all sections of the current language but keeps the language node itself.
      _Settings.Categories[Category].Pages[Page].Languages[LanguageName].Sections.Clear();
    }

    public void DeleteKey(string sectionName, string keyName) {
      Section section = _Settings.Categories[Category].Pages[Page].Languages[Language].Sections[sectionName];
      // The key must exist in the section, since the Setting found here is passed straight to
      // Remove.
      Setting setting = section.Settings[keyName];
      section.Settings.Remove(setting);
    }

    public void DeleteStorage(DecoupledStorage storage) {
      if (storage == null)
        return;
      string StoragePath = storage.GetWritePath();
      if (string.IsNullOrEmpty(StoragePath))
        return;
      // Files that sit directly in the install settings directory are never touched; the directory
      // match is case-insensitive.
      if (string.Compare(Path.GetDirectoryName(StoragePath), ZenmeRixPaths.GetInstance().SettingsInstallPath, true) == 0)
        return;
      // Only storages backed by a Settings object can be deleted here; any other storage object is
      // skipped.
      Settings.Settings settings = storage.StorageObjectFile as Settings.Settings;
      if (settings == null)
        return;
      try {
        // If this language is the only one in the file, the whole file goes; otherwise only this
        // language is removed and the file is saved, keeping the other languages.
        if (settings.HasSingleLanguage(storage.Category, storage.PageName))
          File.Delete(StoragePath);
        else {
          settings.RemoveLanguage(storage.Category, storage.PageName, storage.LanguageID);
          settings.Save();
        }
      } catch (Exception e) {
        // File or save errors are logged and swallowed, so a failed delete does not reach the
        // caller.
        Log.SendException(String.Format("Exception occurred while trying to delete settings file from '{0}'", StoragePath), e);
      }
    }

    public void EraseSection(string sectionName) {
      string LanguageName = DevExpress.CodeRush.Core.Settings.Settings.GetLanguageName(Language);
      // Empties the section's settings but leaves the section itself listed by GetSections.
      _Settings.Categories[Category].Pages[Page].Languages[LanguageName].Sections[sectionName].Settings.Clear();
    }

    public string[] GetKeys(string section) {
      Section s = _Settings.Categories[Category].Pages[Page].Languages[Language].Sections[section];
      List<string> result = new List<string>();
      // Returns key names in the section's stored order.
      foreach (Setting setting in s.Settings) {
        result.Add(setting.Name);
      }
      return result.ToArray();
    }

    public string[] GetSections() {
      string language = Language;
      if (string.IsNullOrEmpty(language))
        language = "*Neutral*";
      Language l = _Settings.Categories[Category].Pages[Page].Languages[language];
      List<string> result = new List<string>();
      foreach (Section section in l.Sections) {
        result.Add(section.Name);
      }
      return result.ToArray();
    }

    public bool ValueExists(string section, string key) {
      return _Settings.ValueExist(Category, Page, Language, section, key);
    }

    public void WriteStorageData(bool suppressErrorDialog) {
      // Saving is skipped when nothing has changed since the last save.
      if (_Settings.Modified) {
        Exception error;
        _Settings.Save(false, out error);
        if (error != null)
          if (!suppressErrorDialog)
            FrmErrorSavingSettings.ShowError(_OwnerStorage, error);
      }
    }

    /// <summary>
    /// A page without a category is filed under "*Root*", as Settings.Read and Write file it, so
    /// that listing, erasing and deleting reach the same node the values were written to.
    /// </summary>
    string Category {
      get { return string.IsNullOrEmpty(_OwnerStorage.Category) ? SettingsManager.STR_RootCategory : _OwnerStorage.Category; }
    }

    string Page {
      get { return _OwnerStorage.PageName; }
    }

    string Language {
      get {
        string language = _OwnerStorage.LanguageID;
        // GetLanguageName turns the owner's language ID into the name used for nodes in the tree.
        return DevExpress.CodeRush.Core.Settings.Settings.GetLanguageName(language);
      }
    }

    internal DevExpress.CodeRush.Core.Settings.Settings Settings {
      get {
        // Creates the tree on demand if the field has been cleared, so callers always get a
        // non-null Settings.
        if (_Settings == null)
          _Settings = new DevExpress.CodeRush.Core.Settings.Settings();
        return _Settings;
      }
    }

    #region IStorageObject Members

    public string DefaultExtension {
      get { return STR_Xml; }
    }

    public string FileExtension {
      get { return STR_Xml; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string FileName {
      // The path comes from SettingsManager's lookup for the category and page, not from the
      // language.
      get { return SettingsManager.GetSettingsTargetFileReadPath(Category, Page); }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool Modified {
      get { return _Settings.Modified; }
      // Lets the owner mark the tree as saved or dirty, which decides whether WriteStorageData
      // writes anything.
      set { _Settings.Modified = value; }
    }

    public string[] Sections {
      get { return GetSections(); }
    }

    public object StorageObjectFile {
      // DeleteStorage relies on this returning the Settings tree when it casts the storage's file
      // object.
      get { return _Settings; }
    }

    #endregion
  }

}
