/*
 * Keeps an in-memory table of assembly files keyed by path, each entry holding a GUID, a last
 * write time and a size. The table round-trips through an XML file whose Root element holds a
 * VersionInfo element and a References list. Load clears the table, parses the file and checks the
 * stored version against CacheUtils.INT_CacheVersion before it reads any entry. UpdateReference
 * refreshes an entry from disk, and AssemblyChanged compares an entry with its file through
 * AssemblyReferenceInfo.WasChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
  using System.Xml;

  using DevExpress.ZenmeRix.IO;
  class AssemblyCacheTable {
    const string STR_PathAttr = "Path"; 
    const string STR_GUIDAttr = "GUID"; 
    const string STR_LastWriteTimeAttr = "LastWriteTime";
    const string STR_LastFileSizeAttr = "LastFileSize";
    const string STR_VersionInfo = "VersionInfo";
    const string STR_Version = "Version";

    /// <summary>
    /// Keyed by the path exactly as passed in, with the default case-sensitive comparer, so two
    /// spellings of one path become separate entries.
    /// </summary>
    Dictionary<string, AssemblyReferenceInfo> _References;
    /// <summary>
    /// Stays 0 after construction, which does not equal CacheUtils.INT_CacheVersion, so
    /// CacheVersionIsValid is false until a Load reads a matching version.
    /// </summary>
    int _CacheVersion;
    public AssemblyCacheTable() {
      _References = new Dictionary<string, AssemblyReferenceInfo>();
    }

    void AddAttribute(XmlDocument doc, System.Xml.XmlElement parent, string name, string value) {
      System.Xml.XmlAttribute attribute = doc.CreateAttribute(name);
      attribute.Value = value;
      parent.Attributes.Append(attribute);
    }
    /// <summary>
    /// A missing attribute yields an empty string, which makes the time and size Parse calls in
    /// AddReferenceInfo throw FormatException.
    /// </summary>
    string GetAttributeValue(System.Xml.XmlElement element, string name) {
      System.Xml.XmlAttribute attribute = element.Attributes[name];
      if (attribute == null)
        return string.Empty;
      return attribute.Value;
    }
    void AddReferenceInfo(System.Xml.XmlElement element) {
      if (element == null)
        return;
      string path = GetAttributeValue(element, STR_PathAttr);
      string guid = GetAttributeValue(element, STR_GUIDAttr);
      // Parsed with DateTime.Parse from text that AddChildNodes wrote with DateTime.ToString, so
      // both sides use the current culture's format.
      DateTime lastWriteTime = DateTime.Parse(GetAttributeValue(element, STR_LastWriteTimeAttr));
      long lastFileSize = long.Parse(GetAttributeValue(element, STR_LastFileSizeAttr));
      // Dictionary.Add throws ArgumentException if the file lists the same path twice.
      _References.Add(path, new AssemblyReferenceInfo(path, guid, lastWriteTime, lastFileSize));

    }
    void AddReferences(System.Xml.XmlNode root) {
      // The XPath is relative to Root, so only Reference elements under Root/References are read;
      // each selected node is an element, which the cast in the loop relies on.
      XmlNodeList nodes = root.SelectNodes("References/Reference");
      if (nodes == null)
        return;
      foreach (System.Xml.XmlElement element in nodes)
        AddReferenceInfo(element);
    }
    void AddChildNodes(XmlDocument doc, System.Xml.XmlElement xmlRoot) {
      System.Xml.XmlElement references = doc.CreateElement("References");
      // One References element is written even for an empty table, and Load reads it back as no
      // entries.
      foreach (AssemblyReferenceInfo reference in _References.Values) {
        System.Xml.XmlElement referenceElement = doc.CreateElement("Reference");
        AddAttribute(doc, referenceElement, STR_PathAttr, reference.Path);
        AddAttribute(doc, referenceElement, STR_GUIDAttr, reference.Guid);
        AddAttribute(doc, referenceElement, STR_LastWriteTimeAttr, reference.LastWriteTime.ToString());
        AddAttribute(doc, referenceElement, STR_LastFileSizeAttr, reference.LastFileSize.ToString());
        references.AppendChild(referenceElement);
      }
      xmlRoot.AppendChild(references);
    }
    void SaveVersionInfo(XmlDocument doc, System.Xml.XmlElement xmlRoot) {
      System.Xml.XmlElement versionInfo = doc.CreateElement(STR_VersionInfo);
      AddAttribute(doc, versionInfo, STR_Version, CacheUtils.INT_CacheVersion.ToString());
      xmlRoot.AppendChild(versionInfo);
    }
    void LoadVersionInfo(System.Xml.XmlNode root) {
      // Reset first so that a file with no VersionInfo element or no Version value fails
      // CacheVersionIsValid.
      _CacheVersion = -1;
      System.Xml.XmlNode versionInfo = root.SelectSingleNode(STR_VersionInfo);
      if (versionInfo == null)
        return;
      string versionInfoValue = GetAttributeValue(versionInfo as System.Xml.XmlElement, STR_Version);
      if (string.IsNullOrEmpty(versionInfoValue))
        return;
      _CacheVersion = int.Parse(versionInfoValue);
    }
    public void Load(string path) {
      // Clearing before any check means a missing file or a bad version leaves the table empty
      // rather than holding earlier entries.
      Clear();

      if (!File.Exists(path))
        throw new InvalidOperationException("Cache table file doesn't exist.");


      XmlDocument doc = new XmlDocument();
      // With no resolver the parser does not fetch external DTDs or entities named in the file.
      doc.XmlResolver = null;
      byte[] bytes = FileUtilities.ReadFile(path);
      System.Xml.XmlNode root;
      using (MemoryStream stream = new MemoryStream(bytes)) {
        doc.Load(stream);
      }
      root = doc.SelectSingleNode("Root");
      LoadVersionInfo(root);
      // Checked before AddReferences, so entries from a file written under another cache version
      // are never loaded.
      if (!CacheVersionIsValid())
        throw new InvalidOperationException("Cache table version is not valid.");
      AddReferences(root);
    }
    public void Save(string path) {
      if (string.IsNullOrEmpty(path))
        return;
      XmlDocument doc = new XmlDocument();
      System.Xml.XmlElement root = doc.CreateElement("Root");
      SaveVersionInfo(doc, root);
      AddChildNodes(doc, root);
      doc.AppendChild(root);
      using (MemoryStream stream = new MemoryStream()) {
        doc.Save(stream);
        FileUtilities.WriteFile(path, stream);
      }
    }
    public bool CacheVersionIsValid() {
      return _CacheVersion == CacheUtils.INT_CacheVersion;
    }
    public bool AssemblyChanged(string path) {
      // An empty path or a path not in the table counts as changed, so unknown assemblies are
      // treated as needing fresh work.
      if (string.IsNullOrEmpty(path))
        return true;
      AssemblyReferenceInfo info = GetAssemblyReferenceInfo(path);
      if (info == null)
        return true;
      return info.WasChanged(path);
    }
    public AssemblyReferenceInfo GetAssemblyReferenceInfo(string path) {
      AssemblyReferenceInfo result;
      if (!_References.TryGetValue(path, out result))
        return null;
      return result;
    }
    public bool Contains(string path) {
      return GetAssemblyReferenceInfo(path) != null;
    }
    /// <summary>
    /// New entries get a fresh GUID. If the file cannot be read, the entry stays under its key with
    /// its Path, size -1 and DateTime.MinValue.
    /// </summary>
    public void UpdateReference(string path) {
      AssemblyReferenceInfo reference = GetAssemblyReferenceInfo(path);
      // The entry is added under its key before the file is read, so even an unreadable file
      // leaves an entry that Save writes.
      if (reference == null) {
        reference = new AssemblyReferenceInfo();
        reference.Guid = Guid.NewGuid().ToString();
        _References.Add(path, reference);
      }
      FileInfo info = new FileInfo(path);
      try {
        reference.Path = path;
        reference.LastFileSize = info.Length;
        reference.LastWriteTime = info.LastWriteTime;
      } catch {
        reference.Path = path;
        reference.LastFileSize = -1;
        reference.LastWriteTime = DateTime.MinValue;
      }
    }
    public void Clear() {
      _References.Clear();
    }
  }
}
