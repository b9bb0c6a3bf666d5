/*
 * Finds and reads ASP.NET web.config files and answers questions about them: where a config lives,
 * whether an assembly is registered, whether the AJAX script handler is present, and which Razor
 * page base type the Views config declares. The global config path comes from the active framework
 * folder. The local one is the shallowest web.config among the project's files. Lookups walk fixed
 * element paths one level at a time with FindChildByName and stop with null, false or an empty
 * string as soon as a step is missing or has no children.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DevExpress.CodeRush.StructuralParser {
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class WebConfigHelper {
		const string STR_WebConfig = "web.config";
		/// <summary>
		/// Used as the stop test on each step of a walk, because a node without children cannot
		/// hold the next element on the path.
		/// </summary>
		static bool NodeIsNullOrEmpty(System.Xml.XmlNode node) {
			return node == null || node.ChildNodes.Count == 0;
		}
		/// <summary>
		/// Only direct children are searched, with an exact, case-sensitive name match, and the
		/// first match wins.
		/// </summary>
		static System.Xml.XmlNode FindChildByName(System.Xml.XmlNode root, string name) {
			if (NodeIsNullOrEmpty(root)) return null;
			int count = root.ChildNodes.Count;
			for (int i = 0; i < count; i++) {
				if (root.ChildNodes[i].Name == name)
					return root.ChildNodes[i];
			}
			return null;
		}
		/// <summary>
		/// Walks configuration/system.web/pages/controls starting from the document node. The last
		/// node may itself be null or empty, which GetAssemblyFromGroup handles.
		/// </summary>
		static System.Xml.XmlNode GetControlsFromConfig(System.Xml.XmlNode node) {
			if (NodeIsNullOrEmpty(node)) return null;
			System.Xml.XmlNode configuration = FindChildByName(node, "configuration");
			if (NodeIsNullOrEmpty(configuration)) return null;
			System.Xml.XmlNode system_web = FindChildByName(configuration, "system.web");
			if (NodeIsNullOrEmpty(system_web)) return null;
			System.Xml.XmlNode pages = FindChildByName(system_web, "pages");
			if (NodeIsNullOrEmpty(pages)) return null;
			System.Xml.XmlNode controls = FindChildByName(pages, "controls");
			return controls;
		}
		/// <summary>
		/// Same walk as GetControlsFromConfig, but ending at
		/// configuration/system.web/compilation/assemblies.
		/// </summary>
		static System.Xml.XmlNode GetAssembliesFromConfig(System.Xml.XmlNode node) {
			if (NodeIsNullOrEmpty(node)) return null;
			System.Xml.XmlNode configuration = FindChildByName(node, "configuration");
			if (NodeIsNullOrEmpty(configuration)) return null;
			System.Xml.XmlNode system_web = FindChildByName(configuration, "system.web");
			if (NodeIsNullOrEmpty(system_web)) return null;
			System.Xml.XmlNode compilation = FindChildByName(system_web, "compilation");
			if (NodeIsNullOrEmpty(compilation)) return null;
			System.Xml.XmlNode assemblies = FindChildByName(compilation, "assemblies");
			return assemblies;
		}
		/// <summary>
		/// Comment nodes are skipped. The match is a case-sensitive substring test on the assembly
		/// attribute, so the name "System.Web" also matches an attribute value such as
		/// "System.Web.Extensions, Version=...".
		/// </summary>
		static System.Xml.XmlNode GetAssembly(string assemblyName, System.Xml.XmlNode node) {
			if (node == null || String.IsNullOrEmpty(assemblyName) || node is System.Xml.XmlComment)
				return null;
			System.Xml.XmlAttribute attr = node.Attributes["assembly"];
			if (attr == null || String.IsNullOrEmpty(attr.Value))
				return null;
			if (attr.Value.IndexOf(assemblyName) == -1) return null;
			return node;
		}
		/// <summary>
		/// Returns the first child that GetAssembly accepts. If none matches, node is null after
		/// the loop, so the method returns null.
		/// </summary>
		static System.Xml.XmlNode GetAssemblyFromGroup(string assemblyName, System.Xml.XmlNode groupRoot) {
			if (NodeIsNullOrEmpty(groupRoot)) return null;
			System.Xml.XmlNode node = null;
			int count = groupRoot.ChildNodes.Count;
			for (int i = 0; i < count; i++) {
				node = GetAssembly(assemblyName, groupRoot.ChildNodes[i]);
				if (node != null) return node;
			}
			return node;
		}
		/// <summary>
		/// Looks in the controls section first and falls back to the compilation assemblies section
		/// only when controls has no match.
		/// </summary>
		static System.Xml.XmlNode GetAssemblyDefinition(string assemblyName, bool isGlobalConfig) {
			System.Xml.XmlNode root = GetConfigDocument(isGlobalConfig);
			System.Xml.XmlNode controls = GetControlsFromConfig(root);
			System.Xml.XmlNode assemblies = GetAssembliesFromConfig(root);
			System.Xml.XmlNode node = GetAssemblyFromGroup(assemblyName, controls);
			if (node == null) return GetAssemblyFromGroup(assemblyName, assemblies);
			return node;
		}
		/// <summary>
		/// File names are compared case-insensitively on the name part only. Each entry of AllFiles
		/// is expected to be a SourceFile, because file.Name is read without a null check.
		/// </summary>
		static SourceFile GetFileByName(ProjectElement prj, string name) {
			if (prj == null || prj.AllFiles == null) return null;
			NodeList list = prj.AllFiles;
			if (list == null) return null;
			int count = list.Count;
			for (int i = 0; i < count; i++) {
				SourceFile file = list[i] as SourceFile;
				string fileName = System.IO.Path.GetFileName(file.Name);
				if (String.Compare(fileName, name, true) == 0)
					return file;
			}
			return null;
		}
		/// <summary>
		/// Collects every file with a matching name in any folder and never returns null. The
		/// foreach cast requires every entry of AllFiles to be a SourceFile.
		/// </summary>
		static List<SourceFile> GetFilesByName(ProjectElement prj, string name) {
			List<SourceFile> list = new List<SourceFile>();
			if (prj == null) return list;
			NodeList nodes = prj.AllFiles;
			if (nodes == null) return list;
			foreach (SourceFile file in nodes) {
				string fileName = System.IO.Path.GetFileName(file.Name);
				if (String.Compare(fileName, name, true) == 0)
					list.Add(file);
			}
			return list;
		}
		/// <summary>
		/// Both the attribute name and the whole value are compared case-insensitively, so
		/// "get,head" matches but "GET, HEAD" with a space does not.
		/// </summary>
		static bool HasAttribute(System.Xml.XmlNode node, string name, string value) {
			int count = node.Attributes.Count;
			for (int i = 0; i < count; i++) {
				System.Xml.XmlAttribute attr = node.Attributes[i];
				if (String.Compare(attr.Name, name, true) == 0 && String.Compare(attr.Value, value, true) == 0)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Only add elements count, and they must carry both the exact verb list and the
		/// ScriptResource.axd path.
		/// </summary>
		static bool IsAjaxNode(System.Xml.XmlNode node) {
			if (node == null || String.Compare(node.Name, "add", true) != 0) return false;
			bool isAjaxNode = HasAttribute(node, "verb", "GET,HEAD") && HasAttribute(node, "path", "ScriptResource.axd");
			return isAjaxNode;
		}
		/// <summary>
		/// The shortest FilePath is taken as the top of the folder tree. For example,
		/// C:\Site\web.config (18 characters) beats C:\Site\Views\web.config (24). Ties keep the
		/// earlier file, and entries with no path are ignored.
		/// </summary>
		static SourceFile GetTopHierarchyFile(List<SourceFile> files) {
			if (files == null || files.Count == 0) return null;
			SourceFile topFile = null;
			foreach (SourceFile file in files) {
				if (file == null || String.IsNullOrEmpty(file.FilePath)) continue;
				if (topFile == null || file.FilePath.Length < topFile.FilePath.Length) topFile = file;
			}
			return topFile;
		}
		/// <summary>
		/// Uses the active project from the source model service.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static string GetConfigPath(bool isGlobalConfig) {
			ISourceModelService source = ParserServices.SourceModelService;
			return GetConfigPath(source.ActiveProject, isGlobalConfig);
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static string GetConfigPath(ProjectElement prj, bool isGlobalConfig) {
			string path = String.Empty;
			if (isGlobalConfig) {
				var frameworkPath = FrameworkHelper.GetActiveFrameworkPath();
				if (String.IsNullOrEmpty(frameworkPath))
					return path;
				var configFolder = System.IO.Path.Combine(frameworkPath, "config");
				path = System.IO.Path.Combine(configFolder, STR_WebConfig);
			} else {
				if (prj == null || prj.AllFiles == null) return path;
				List<SourceFile> files = GetFilesByName(prj, STR_WebConfig);
				if (files == null || files.Count == 0) return path;
				SourceFile file = GetTopHierarchyFile(files);
				if (file == null) return path;
				path = file.FilePath;
			}
			return path;
		}
		/// <summary>
		/// A null project yields an empty array, because GetFilesByName then returns an empty list.
		/// </summary>
		public static string[] GetLocalConfigPaths(ProjectElement prj) {
			List<SourceFile> files = GetFilesByName(prj, STR_WebConfig);
			if (files == null) return new string[0];
			List<string> paths = new List<string>();
			foreach (SourceFile file in files) {
				if (file != null)
					paths.Add(file.FilePath);
			}
			return paths.ToArray();
		}
		/// <summary>
		/// Null, empty or non-existent paths return null without opening anything. With both
		/// resolvers set to null, external DTDs and entities are not fetched. The reader is closed
		/// in finally even when Load throws, and parse errors reach the caller.
		/// </summary>
		static XmlDocument GetConfigDocument(string configFile) {
			if (configFile == null || configFile.Length == 0 || !File.Exists(configFile)) return null;
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(configFile);
			reader.XmlResolver = null;
			try {
				System.Xml.XmlDocument root = new System.Xml.XmlDocument();
				root.XmlResolver = null;
				root.Load(reader);
				return root;
			} finally {
				reader.Close();
			}
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static XmlDocument GetConfigDocument(bool isGlobalConfig) {
			string path = GetConfigPath(isGlobalConfig);
			return GetConfigDocument(path);
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static bool AssemblyIsDefinedInConfig(string assemblyName) {
			return GetAssemblyDefinition(assemblyName) != null;
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static System.Xml.XmlNode GetAssemblyDefinition(string assemblyName) {
			System.Xml.XmlNode node = GetAssemblyDefinition(assemblyName, true);
			if (node == null)
				return GetAssemblyDefinition(assemblyName, false);
			return node;
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static bool ConfigContainsAjaxSection() {
			System.Xml.XmlNode root = GetConfigDocument(false);
			if (NodeIsNullOrEmpty(root)) return false;
			System.Xml.XmlNode configuration = FindChildByName(root, "configuration");
			if (NodeIsNullOrEmpty(configuration)) return false;
			System.Xml.XmlNode system_web = FindChildByName(configuration, "system.web");
			if (NodeIsNullOrEmpty(system_web)) return false;
			System.Xml.XmlNode httpHandlers = FindChildByName(system_web, "httpHandlers");
			if (NodeIsNullOrEmpty(httpHandlers)) return false;
			int count = httpHandlers.ChildNodes.Count;
			for (int i = 0; i < count; i++) {
				if (IsAjaxNode(httpHandlers.ChildNodes[i]))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Matches a config whose folder is exactly the Views folder directly under the project
		/// folder, ignoring case. An empty result makes GetConfigDocument return null.
		/// projectElement must not be null, because its FilePath is read at once.
		/// </summary>
		private static string GetRazorViewsWebConfig(ProjectElement projectElement, string[] localConfigPaths)
		{
			string projectFolder = System.IO.Path.GetDirectoryName(projectElement.FilePath);
			string razorViews = System.IO.Path.Combine(projectFolder, "Views");

			for(int i = 0; i < localConfigPaths.Length; i++)
			{
				string configPath = localConfigPaths[i];
				string webConfigFolder = System.IO.Path.GetDirectoryName(configPath);
				if (String.Compare(webConfigFolder, razorViews, true) == 0)
					return configPath;
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns an empty string when there is no Views config or no pageBaseType attribute, but
		/// null when a section on the way is missing, or an enclosing section is empty.
		/// </summary>
		public static string GetRazorPageBaseClass(IProjectElement project)
		{
			// The project must be a ProjectElement. Otherwise the null reference reaches
			// GetRazorViewsWebConfig, which reads its FilePath.
			ProjectElement projectElement = project as ProjectElement;
			string[] configPaths = WebConfigHelper.GetLocalConfigPaths(project as ProjectElement);
			string razorViewsWebConfig = GetRazorViewsWebConfig(projectElement, configPaths);
			var razorWebConfig = GetConfigDocument(razorViewsWebConfig);
			if(razorWebConfig == null)
				return string.Empty;
			System.Xml.XmlNode configuration = WebConfigHelper.FindChildByName(razorWebConfig, "configuration");
			if (NodeIsNullOrEmpty(configuration)) return null;
			System.Xml.XmlNode system_web_webPages_razor = WebConfigHelper.FindChildByName(configuration, "system.web.webPages.razor");
			if (NodeIsNullOrEmpty(system_web_webPages_razor)) return null;
			System.Xml.XmlNode pages = WebConfigHelper.FindChildByName(system_web_webPages_razor, "pages");
			// Only null is checked here, not emptiness, because pageBaseType is an attribute and a
			// pages element with no children can still carry it.
			if (pages == null) return null;
			System.Xml.XmlAttribute pageBaseType = pages.Attributes["pageBaseType"];
			if (pageBaseType == null)
			{
				return String.Empty;
			}
			return pageBaseType.Value;
		}
	}
}
