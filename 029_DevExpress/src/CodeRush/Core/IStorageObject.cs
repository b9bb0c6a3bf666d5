/*
 * A settings store addressed by section and key. Typed Write methods set values, and typed Read
 * methods return them, each taking a defaultValue argument. Sections and keys can be listed,
 * checked with ValueExists, deleted or erased. WriteStorageData persists the data, optionally
 * without an error dialog. The file also declares ISuppressionScope.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
namespace DevExpress.CodeRush.Core{
  public interface IStorageObject{
    string GetExtension(string languageID);
    void Clear();
    void DeleteKey(string sectionName, string keyName);
    void DeleteStorage(DecoupledStorage storage);
    void EraseSection(string sectionName);
    string[] GetKeys(string section);
    string[] GetSections();
    bool ValueExists(string section, string key);
    void FilterFiles(List<string> files);
    void WriteStorageData(bool suppressErrorDialog);
    string DefaultExtension { get; }
    string FileExtension { get; }
    string FileName { get; }
    string GetSettingsWritePath(string path);
    string[] Sections { get; }
    object StorageObjectFile { get; }
    bool Modified { get; set; }
    void WriteInt32(string section, string key, int value);
    /// <summary>
    /// Enums go in as object, so ReadEnum needs the enum Type to rebuild the value, and it returns
    /// object for the caller to cast.
    /// </summary>
    void WriteEnum(string section, string key, object value);
    /// <summary>
    /// Both the string writers and ReadStrings and ReadString take an encoded flag, so a caller
    /// passes that choice on both sides.
    /// </summary>
    void WriteStrings(string section, string key, string[] value, bool encoded);
    void WriteDouble(string section, string key, double value);
    void WriteSingle(string section, string key, Single value);
    void WriteDateTime(string section, string key, DateTime value);
    void WriteBoolean(string section, string key, bool value);
    void WriteChar(string section, string key, char value);
    void WriteColor(string section, string key, Color value);
    void WriteString(string section, string key, string value, bool encoded);
    /// <summary>
    /// XML nodes are addressed by name alone, with no section, unlike every other value here.
    /// </summary>
    void WriteXmlNode(string name, XmlNode value);
    object ReadEnum(string section, string key, Type enumType, object defaultValue);
    string[] ReadStrings(string section, string key, string[] defaultValue, bool encoded);
    double ReadDouble(string section, string key, double defaultValue);
    float ReadSingle(string section, string key, float defaultValue);
    DateTime ReadDateTime(string section, string key, DateTime defaultValue);
    bool ReadBoolean(string section, string key, bool defaultValue);
    char ReadChar(string section, string key, char defaultValue);
    Color ReadColor(string section, string key, Color defaultValue);
    int ReadInt32(string section, string key, int defaultValue);
    string ReadString(string section, string key, string defaultValue, bool encoded);
    XmlNode ReadXmlNode(string name);
  }
  /// <summary>
  /// A suppression scope renders itself as a string and lists its parent scopes, so a caller can
  /// walk outward from one scope.
  /// </summary>
  public interface ISuppressionScope{
    string GetScopeString();
    IEnumerable<ISuppressionScope> GetParentScopes();
  }
}
