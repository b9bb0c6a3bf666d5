/*
 * Gathers ASP.NET configuration data from web.config XML: referenced assemblies, imported
 * namespaces and tag prefix registrations. For a project, it reads the framework-level web.config
 * in the active framework's config folder first, then each project file named web.config. For a
 * single source file, it reads only that file and collects no assemblies. The static Build methods
 * scan all loaded documents, and the instance stores their results. Add merges another instance,
 * skipping namespaces that are already present.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
namespace DevExpress.CodeRush.StructuralParser
{
	public class WebConfigInfo
	{
		const string STR_WebConfig = "web.config";
		const string STR_Config = "config";
		/// <summary>
		/// The XPath is evaluated from the document node, so it matches only add elements under a
		/// root element named configuration. Unlike the name lookups below, it is case-sensitive.
		/// </summary>
		const string STR_TagPrefixXPath = "configuration/system.web/pages/controls/add";
		const string STR_TagPrefix = "tagPrefix";
		const string STR_Namespace = "namespace";
		const string STR_Assembly = "assembly";
		const string STR_Assemblies = "assemblies";
		const string STR_Namespaces = "namespaces";
		const string STR_Add = "add";
		const string STR_Src = "src";
		const string STR_TagName = "tagName";
		List<string> _ImportedNamespaces;
		List<string> _Assemblies;
		/// <summary>
		/// Mirrors _ImportedNamespaces for fast membership checks; each key maps to itself.
		/// </summary>
		Dictionary<string, string> _ImportedNamespacesHash;
		TagPrefixInfoDictionary _TagPrefixes;
		/// <summary>
		/// A null project yields no documents. The result then has an empty assembly list, an empty
		/// tag prefix dictionary and a null ImportedNamespaces, because AddImportedNamespaces adds
		/// nothing and so never creates the list.
		/// </summary>
		public static WebConfigInfo Create(ProjectElement project)
		{
			WebConfigInfo info = new WebConfigInfo();
			IEnumerable<XmlDocument> configFiles = GetConfigFiles(project);
			info._Assemblies = BuildAssemblies(configFiles);
			List<string> namespaces = BuildImportedNamespaces(configFiles);
			info.AddImportedNamespaces(namespaces);
			info._TagPrefixes = BuildTagPrefixes(configFiles);
			return info;
		}
		public static WebConfigInfo Create(SourceFile file)
		{
			WebConfigInfo info = new WebConfigInfo();
			// Nothing here catches I/O or XML errors; they propagate to the caller.
			XmlDocument config = GetXmlDocument(file.Name);
			XmlDocument[] configFiles = new XmlDocument[] { config };
			List<string> namespaces = BuildImportedNamespaces(configFiles);
			info.AddImportedNamespaces(namespaces);
			info._TagPrefixes = BuildTagPrefixes(configFiles);
			return info;
		}
		public static bool IsWebConfigFile(SourceFile file)
		{
			if (file == null)
				return false;
			string fileName = Path.GetFileName(file.Name);
			// Only the file name part is compared, ignoring case, so "Web.Config" in any folder
			// matches.
			return String.Compare(fileName, STR_WebConfig, true) == 0;
		}
		/// <summary>
		/// Example: with framework path F, the result is F\config\web.config. If the framework path
		/// is unknown, the result is an empty string, which GetXmlDocument later turns into a
		/// skipped null document.
		/// </summary>
		public static string GetGlobalConfigPath()
		{
			string path = String.Empty;
			string fileName = STR_WebConfig;
			string netFrameworkPath = FrameworkHelper.GetActiveFrameworkPath();
			if (String.IsNullOrEmpty(netFrameworkPath))
				return path;
			string configFolder = Path.Combine(netFrameworkPath, STR_Config);
			path = Path.Combine(configFolder, fileName);
			return path;
		}
		public static string[] GetLocalConfigPaths(ProjectElement project)
		{
			if (project == null)
				return new string[0];
			// A null enumeration is treated the same as no files and gives an empty array.
			IEnumerable<SourceFile> configFiles = project.GetFilesByName(STR_WebConfig);
			if (configFiles == null)
				return new string[0];
			List<string> localConfigFilePaths = new List<string>();
			foreach (SourceFile file in configFiles)
				localConfigFilePaths.Add(file.FilePath);
			return localConfigFilePaths.ToArray();
		}
		public WebConfigInfo()
		{
		}
		/// <summary>
		/// Null or empty names are skipped and the list is created lazily. Duplicates are not
		/// checked, so the same assembly can appear more than once.
		/// </summary>
		void AddAssembly(string assembly)
		{
			if (string.IsNullOrEmpty(assembly))
				return;
			if (_Assemblies == null)
				_Assemblies = new List<string>();
			_Assemblies.Add(assembly);
		}
		void AddAssemblies(IEnumerable<string> assemblies)
		{
			foreach (string assembly in assemblies)
				AddAssembly(assembly);
		}
		void AddImportedNamespaces(IEnumerable<string> nameSpaces)
		{
			if (nameSpaces == null)
				return;
			foreach (string nameSpace in nameSpaces)
				AddImportedNamespace(nameSpace);
		}
		void AddImportedNamespacesIfNeeded(IEnumerable<string> nameSpaces)
		{
			foreach (string nameSpace in nameSpaces)
				AddImportedNamespaceIfNeeded(nameSpace);
		}
		/// <summary>
		/// This adds only when the hash does not hold the namespace yet, so a merge adds no
		/// duplicates to the list.
		/// </summary>
		void AddImportedNamespaceIfNeeded(string nameSpace)
		{
			if (_ImportedNamespacesHash != null && _ImportedNamespacesHash.ContainsKey(nameSpace))
				return;
			AddImportedNamespace(nameSpace);
		}
		/// <summary>
		/// The list is always appended, but the hash keeps one entry per name. A namespace listed
		/// in two config files therefore appears twice in ImportedNamespaces.
		/// </summary>
		void AddImportedNamespace(string nameSpace)
		{
			if (_ImportedNamespaces == null)
				_ImportedNamespaces = new List<string>();
			_ImportedNamespaces.Add(nameSpace);
			if (_ImportedNamespacesHash == null)
				_ImportedNamespacesHash = new Dictionary<string, string>();
			if (!_ImportedNamespacesHash.ContainsKey(nameSpace))
				_ImportedNamespacesHash.Add(nameSpace, nameSpace);
		}
		void RemoveImportedNamespace(string nameSpace)
		{
			if (_ImportedNamespacesHash == null || _ImportedNamespaces == null)
				return;
			if (!_ImportedNamespacesHash.ContainsKey(nameSpace))
				return;
			// List.Remove drops only the first occurrence. If the list held a duplicate, one copy
			// stays in the list while the hash no longer contains the name.
			_ImportedNamespaces.Remove(nameSpace);
			_ImportedNamespacesHash.Remove(nameSpace);
		}
		void AddTagPrefixes(TagPrefixInfoDictionary tagPrefixes)
		{
			if (tagPrefixes == null)
				return;
			if (_TagPrefixes == null)
				_TagPrefixes = new TagPrefixInfoDictionary();
			_TagPrefixes.AddTagPrefixes(tagPrefixes);
		}
		/// <summary>
		/// Returns null when the attribute is absent. The lookup by name in XmlAttributeCollection
		/// is case-sensitive.
		/// </summary>
		static string GetAttributeValue(System.Xml.XmlNode node, string name)
		{
			return GetAttributeValue(node.Attributes[name]);
		}
		static string GetAttributeValue(System.Xml.XmlAttribute attr)
		{
			if (attr == null)
				return null;
			return attr.Value;
		}
		static IEnumerable<XmlDocument> GetConfigFiles(ProjectElement project)
		{
			List<XmlDocument> configs = new List<XmlDocument>();
			if (project == null)
				return configs;
			string globalConfigPath = GetGlobalConfigPath();
			List<string> configPaths = new List<string>();
			// The global path goes first so that its entries come before project-local ones in
			// every collected list.
			configPaths.Add(globalConfigPath);
			IEnumerable<string> localConfigPaths = GetLocalConfigPaths(project);
			configPaths.AddRange(localConfigPaths);
			return GetConfigFiles(configPaths);
		}
		static XmlDocument GetXmlDocument(string path)
		{
			if (String.IsNullOrEmpty(path))
				return null;
			using (XmlTextReader reader = new XmlTextReader(path))
			{
				// With a null XmlResolver, the reader does not fetch external resources referenced
				// by the document.
				reader.XmlResolver = null;
				XmlDocument document = new XmlDocument();
				document.Load(reader);
				return document;
			}
		}
		static IEnumerable<XmlDocument> GetConfigFiles(IEnumerable<string> files)
		{
			List<XmlDocument> configs = new List<XmlDocument>();
			if (files == null)
				return configs;
			foreach (string file in files)
			{
				XmlDocument doc = GetXmlDocument(file);
				// Null documents, such as those from empty paths, are dropped. Loading failures
				// are not caught and propagate.
				if (doc != null)
					configs.Add(doc);
			}
			return configs;
		}
		/// <summary>
		/// Assemblies from all documents are concatenated in document order with no duplicate
		/// removal.
		/// </summary>
		static List<string> BuildAssemblies(IEnumerable<XmlDocument> configFiles)
		{
			List<string> assemblies = new List<string>();
			if (configFiles == null)
				return assemblies;
			foreach (XmlDocument config in configFiles)
			{
				CollectAssembliesFromXmlDocument(assemblies, config);
			}
			return assemblies;
		}
		static void CollectAssembliesFromXmlDocument(List<string> coll, XmlDocument config)
		{
			if (coll == null || config == null)
				return;
			XmlNodeList nodes = config.ChildNodes;
			if (nodes == null || nodes.Count == 0)
				return;
			// Only the first element named "assemblies" in each document is used, found
			// depth-first ignoring case.
			System.Xml.XmlNode assembliesNode = GetAssembliesNode(nodes);
			if (assembliesNode == null)
				return;
			XmlNodeList assemblies = assembliesNode.ChildNodes;
			if (assemblies == null || assemblies.Count == 0)
				return;
			int count = assemblies.Count;
			for (int i = 0; i < count; i++)
			{
				System.Xml.XmlNode node = assemblies[i];
				// Nodes without attributes, such as comments or text, return null Attributes and
				// are skipped.
				if (node == null || node.Attributes == null)
					continue;
				System.Xml.XmlAttribute attr = node.Attributes[STR_Assembly];
				if (attr == null || String.IsNullOrEmpty(attr.Value))
					continue;
				coll.Add(attr.Value);
			}
		}
		static List<string> BuildImportedNamespaces(IEnumerable<XmlDocument> configFiles)
		{
			List<string> namespaces = new List<string>();
			if (configFiles == null)
				return namespaces;
			foreach (XmlDocument config in configFiles)
			{
				CollectNamespacesFromXmlDocument(namespaces, config);
			}
			return namespaces;
		}
		static void CollectNamespacesFromXmlDocument(List<string> coll, XmlDocument config)
		{
			if (coll == null || config == null)
				return;
			XmlNodeList nodes = config.ChildNodes;
			if (nodes == null || nodes.Count == 0)
				return;
			// As with assemblies, only the first "namespaces" element per document is read.
			System.Xml.XmlNode namespaceNode = GetNamespaceNode(nodes);
			if (namespaceNode == null || namespaceNode.ChildNodes == null)
				return;
			for (int i = 0; i < namespaceNode.ChildNodes.Count; ++i)
			{
				System.Xml.XmlNode addNode = namespaceNode.ChildNodes[i];
				string ns = GetNamespaceFromXmlNode(addNode);
				if (ns != null && ns.Length > 0)
					coll.Add(ns);
			}
		}
		static string GetNamespaceFromXmlNode(System.Xml.XmlNode node)
		{
			// The element name must be exactly "add" (case-sensitive), but the namespace attribute
			// name is matched ignoring case. When several attributes match, the first one wins.
			if (node == null || node.Name != STR_Add)
				return null;
			int count = node.Attributes.Count;
			for (int i = 0; i < count; ++i)
			{
				System.Xml.XmlAttribute attr = node.Attributes[i];
				if (String.Compare(attr.Name, STR_Namespace, true) == 0)
					return attr.Value;
			}
			return null;
		}
		static System.Xml.XmlNode GetNamespaceNode(XmlNodeList nodes)
		{
			return GetNodeByName(nodes, STR_Namespaces);
		}
		static System.Xml.XmlNode GetAssembliesNode(XmlNodeList nodes)
		{
			return GetNodeByName(nodes, STR_Assemblies);
		}
		/// <summary>
		/// Searches depth-first in document order and returns the first node whose name matches
		/// ignoring case. Example: for configuration/system.web/pages/namespaces, it descends
		/// through each ancestor and returns the namespaces element at depth four, before visiting
		/// any later siblings. This overload and the single-node overload recurse into each other.
		/// </summary>
		static System.Xml.XmlNode GetNodeByName(XmlNodeList nodes, string nodeName)
		{
			if (nodes == null || nodes.Count == 0)
				return null;
			for (int i = 0; i < nodes.Count; ++i)
			{
				System.Xml.XmlNode result = GetNodeByName(nodes[i], nodeName);
				if (result != null)
					return result;
			}
			return null;
		}
		static System.Xml.XmlNode GetNodeByName(System.Xml.XmlNode node, string nodeName)
		{
			if (node == null)
				return null;
			if (String.Compare(node.Name, nodeName, true) == 0)
				return node;
			return GetNodeByName(node.ChildNodes, nodeName);
		}
		static TagPrefixInfoDictionary BuildTagPrefixes(IEnumerable<XmlDocument> configFiles)
		{
			TagPrefixInfoDictionary dictionary = new TagPrefixInfoDictionary();
			if (configFiles == null)
				return dictionary;
			TagPrefixInfoList list = new TagPrefixInfoList();
			foreach (XmlDocument config in configFiles)
			{
				CollectTagPrefixesFromXmlDocument(list, config);
			}
			// Entries from every document are gathered into one flat list first and then passed to
			// the dictionary in a single AddTagPrefixes call.
			return GroupTagPrefixesByName(list);
		}
		static void CollectTagPrefixesFromXmlDocument(TagPrefixInfoList coll, XmlDocument document)
		{
			XmlNodeList tagMappings = document.SelectNodes(STR_TagPrefixXPath);
			if (tagMappings == null)
				return;
			foreach (System.Xml.XmlNode mapping in tagMappings)
			{
				string tagPrefix = GetAttributeValue(mapping, STR_TagPrefix);
				// Entries without a tagPrefix are ignored. The other attributes can each be null
				// when absent.
				if (string.IsNullOrEmpty(tagPrefix))
					continue;
				TagPrefixInfo info = new TagPrefixInfo();
				info.Name = tagPrefix;
				info.Namespace = GetAttributeValue(mapping, STR_Namespace);
				info.Assembly = GetAttributeValue(mapping, STR_Assembly);
				info.Src = GetAttributeValue(mapping, STR_Src);
				info.TagName = GetAttributeValue(mapping, STR_TagName);
				coll.Add(info);
			}
		}
		static TagPrefixInfoDictionary GroupTagPrefixesByName(TagPrefixInfoList tagPrefixes)
		{
			TagPrefixInfoDictionary dictionary = new TagPrefixInfoDictionary();
			if (tagPrefixes == null)
				return dictionary;
			dictionary.AddTagPrefixes(tagPrefixes);
			return dictionary;
		}
		/// <summary>
		/// Merges another instance into this one. The other instance's assemblies are appended,
		/// so duplicates can build up across merges; namespaces already present are skipped.
		/// </summary>
		public void Add(WebConfigInfo info)
		{
			if (info == null)
				return;
			if (info.Assemblies != null)
				AddAssemblies(info.Assemblies);
			if (info.ImportedNamespaces != null)
				AddImportedNamespacesIfNeeded(info.ImportedNamespaces);
			if (info.TagPrefixes != null)
				AddTagPrefixes(info.TagPrefixes);
		}
		/// <summary>
		/// This is null for an instance built from a single file or with the default constructor
		/// until an assembly is added.
		/// </summary>
		public IEnumerable<string> Assemblies
		{
			get { return _Assemblies; }
		}
		public IEnumerable<string> ImportedNamespaces
		{
			// This stays null until at least one namespace has been added.
			get { return _ImportedNamespaces; }
		}
		public TagPrefixInfoDictionary TagPrefixes
		{
			get { return _TagPrefixes; }
		}
	}
}
