namespace DevExpress.ZenmeRix.StandAlone {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text.RegularExpressions;
	using System.Xml;
	using XmlElement = System.Xml.XmlElement;
	using XmlNode = System.Xml.XmlNode;

	using DevExpress.CodeRush.StructuralParser;

	/// <summary>
	/// Reads a solution file from disk into a solution element: one project element per project
	/// entry, with its language, source files, references and defines. How a project file lists
	/// its files depends on the format, so each solution format has its own loader.
	/// </summary>
	public abstract class SolutionLoaderBase : ISolutionLoader {
		const string STR_SolutionFolderKind = "{2150E333-8FDC-42A3-9474-1A3956D46DE8}";
		static readonly Regex _ProjectLine = new Regex("^Project\\(\"(?<kind>[^\"]*)\"\\)\\s*=\\s*\"(?<name>[^\"]*)\"\\s*,\\s*\"(?<path>[^\"]*)\"", RegexOptions.Compiled);

		public SolutionElement LoadFrom(string path) {
			return LoadFrom(path, null);
		}

		public SolutionElement LoadFrom(string path, IProgressCallback progress) {
			return LoadFrom(path, String.Empty, String.Empty, progress);
		}

		public SolutionElement LoadFrom(string path, string configuration, string platform, IProgressCallback progress) {
			string fullPath = Path.GetFullPath(path);
			SolutionElement solution = new SolutionElement(Path.GetFileNameWithoutExtension(fullPath));
			solution.SetFilePath(fullPath);
			string solutionDir = Path.GetDirectoryName(fullPath);
			List<string[]> entries = ReadProjectEntries(fullPath);
			if (progress != null) {
				progress.Start(entries.Count);
				progress.ProgressMessage("Loading projects");
			}
			foreach (string[] entry in entries) {
				if (progress != null && progress.Canceled)
					break;
				string projectPath = Path.GetFullPath(Path.Combine(solutionDir, entry[1].Replace('\\', Path.DirectorySeparatorChar)));
				if (progress != null) {
					progress.Message("Loading project: {0}", entry[0]);
					progress.UpdateProgress();
				}
				if (!File.Exists(projectPath))
					continue;
				LoadProject(solution, entry[0], projectPath, configuration, platform);
			}
			return solution;
		}

		/// <summary>
		/// Name and relative path of every project entry; solution folders are no projects.
		/// </summary>
		static List<string[]> ReadProjectEntries(string solutionPath) {
			List<string[]> entries = new List<string[]>();
			foreach (string line in File.ReadAllLines(solutionPath)) {
				Match match = _ProjectLine.Match(line.Trim());
				if (!match.Success)
					continue;
				if (String.Compare(match.Groups["kind"].Value, STR_SolutionFolderKind, true) == 0)
					continue;
				entries.Add(new string[] { match.Groups["name"].Value, match.Groups["path"].Value });
			}
			return entries;
		}

		/// <summary>
		/// The project joins the solution before its files are added: a file's project finds
		/// its solution through its parent.
		/// </summary>
		void LoadProject(SolutionElement solution, string name, string projectPath, string configuration, string platform) {
			XmlDocument document = new XmlDocument();
			document.Load(projectPath);
			LanguageID language = Language.FromFile(projectPath);
			ProjectElement project = new ProjectElement(name, projectPath, Language.GetProjectKind(language));
			project.SetLanguage(Language.ToString(language));
			project.SetFullName(projectPath);
			solution.AddProject(project);
			string projectDir = Path.GetDirectoryName(projectPath);
			NodeList sourceFiles = new NodeList();
			foreach (string file in ReadSourceFiles(document.DocumentElement, projectDir))
				project.AddProjectItem(sourceFiles, file);
			// The loaders read only the files the project compiles.
			foreach (SourceFile sourceFile in sourceFiles)
				sourceFile.LoadBuildAction = SourceFileBuildAction.Compile;
			foreach (string reference in ReadReferences(document.DocumentElement))
				project.AddReferenceByName(reference);
			string defines = ReadDefines(document.DocumentElement, configuration, platform);
			if (!String.IsNullOrEmpty(defines))
				project.SetDefines(SplitDefines(defines));
		}

		static string[] SplitDefines(string defines) {
			List<string> result = new List<string>();
			foreach (string define in defines.Split(new char[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
				if (!result.Contains(define.Trim()))
					result.Add(define.Trim());
			return result.ToArray();
		}

		/// <summary>
		/// Full paths of the files the project compiles.
		/// </summary>
		protected abstract IEnumerable<string> ReadSourceFiles(XmlElement projectRoot, string projectDir);
		/// <summary>
		/// Names of the referenced assemblies.
		/// </summary>
		protected abstract IEnumerable<string> ReadReferences(XmlElement projectRoot);
		/// <summary>
		/// The conditional compilation symbols of the configuration and platform (the project's
		/// first configuration when none is given).
		/// </summary>
		protected abstract string ReadDefines(XmlElement projectRoot, string configuration, string platform);
	}

	/// <summary>
	/// Solutions of the MSBuild project format (format 7.00 and 9.00 on): project files list
	/// their files as Compile items, with wildcards; an SDK-style project compiles every source
	/// file under its folder unless it turns the default items off.
	/// </summary>
	public class Vs2005SolutionLoader : SolutionLoaderBase {
		protected override IEnumerable<string> ReadSourceFiles(XmlElement projectRoot, string projectDir) {
			List<string> files = new List<string>();
			string extension = Path.GetExtension(projectRoot.OwnerDocument.BaseURI).Replace("proj", String.Empty);
			if (projectRoot.HasAttribute("Sdk") && !String.Equals(ReadProperty(projectRoot, "EnableDefaultCompileItems"), "false", StringComparison.OrdinalIgnoreCase))
				files.AddRange(Expand(projectDir, "**/*" + extension));
			foreach (XmlElement item in Items(projectRoot, "Compile")) {
				foreach (string file in Expand(projectDir, item.GetAttribute("Include")))
					if (!files.Contains(file))
						files.Add(file);
				foreach (string file in Expand(projectDir, item.GetAttribute("Remove")))
					files.Remove(file);
			}
			return files;
		}

		protected override IEnumerable<string> ReadReferences(XmlElement projectRoot) {
			List<string> references = new List<string>();
			foreach (XmlElement item in Items(projectRoot, "Reference")) {
				string include = item.GetAttribute("Include");
				if (include.Length > 0)
					references.Add(include.Split(',')[0].Trim());
			}
			return references;
		}

		protected override string ReadDefines(XmlElement projectRoot, string configuration, string platform) {
			string key = String.IsNullOrEmpty(configuration) ? null : configuration + "|" + (String.IsNullOrEmpty(platform) ? "AnyCPU" : platform);
			string result = null;
			foreach (XmlElement group in Items(projectRoot, "PropertyGroup")) {
				string condition = group.GetAttribute("Condition");
				if (condition.Length > 0) {
					if (!condition.Contains("$(Configuration)"))
						continue;
					// Without a configuration the first conditioned group wins.
					if (key == null ? result != null : condition.IndexOf("'" + key + "'", StringComparison.OrdinalIgnoreCase) < 0)
						continue;
				}
				foreach (XmlNode node in group.ChildNodes)
					if (node.LocalName == "DefineConstants")
						result = node.InnerText.Replace("$(DefineConstants)", result ?? String.Empty);
			}
			return result;
		}

		static string ReadProperty(XmlElement projectRoot, string name) {
			foreach (XmlElement group in Items(projectRoot, "PropertyGroup"))
				foreach (XmlNode node in group.ChildNodes)
					if (node.LocalName == name)
						return node.InnerText.Trim();
			return null;
		}

		static IEnumerable<XmlElement> Items(XmlElement projectRoot, string name) {
			foreach (XmlNode node in projectRoot.GetElementsByTagName("*"))
				if (node.LocalName == name)
					yield return (XmlElement)node;
		}

		/// <summary>
		/// The files an item names: a path, or a pattern with * (within a folder) and ** (any
		/// folders). Several may be given, separated by semicolons. Build output folders are
		/// never searched.
		/// </summary>
		static List<string> Expand(string projectDir, string include) {
			List<string> result = new List<string>();
			foreach (string part in include.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
				string pattern = part.Trim().Replace('\\', '/');
				if (pattern.IndexOf('*') < 0) {
					string file = Path.GetFullPath(Path.Combine(projectDir, pattern));
					if (File.Exists(file))
						result.Add(file);
					continue;
				}
				Regex regex = new Regex("^" + Regex.Escape(pattern).Replace(@"\*\*/", "(.*/)?").Replace(@"\*\*", ".*").Replace(@"\*", "[^/]*") + "$", RegexOptions.IgnoreCase);
				foreach (string file in Directory.GetFiles(projectDir, "*", SearchOption.AllDirectories)) {
					string relative = file.Substring(projectDir.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
					if (relative.StartsWith("bin/") || relative.StartsWith("obj/"))
						continue;
					if (regex.IsMatch(relative))
						result.Add(Path.GetFullPath(file));
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Solutions of format 8.00, whose project files list their files as File elements with a
	/// build action, and their settings on Config elements.
	/// </summary>
	public class Vs2003SolutionLoader : SolutionLoaderBase {
		protected override IEnumerable<string> ReadSourceFiles(XmlElement projectRoot, string projectDir) {
			List<string> files = new List<string>();
			foreach (XmlElement file in projectRoot.GetElementsByTagName("File")) {
				if (file.GetAttribute("BuildAction") != "Compile")
					continue;
				string path = Path.GetFullPath(Path.Combine(projectDir, file.GetAttribute("RelPath").Replace('\\', Path.DirectorySeparatorChar)));
				if (File.Exists(path))
					files.Add(path);
			}
			return files;
		}

		protected override IEnumerable<string> ReadReferences(XmlElement projectRoot) {
			List<string> references = new List<string>();
			foreach (XmlElement reference in projectRoot.GetElementsByTagName("Reference"))
				if (reference.GetAttribute("AssemblyName").Length > 0)
					references.Add(reference.GetAttribute("AssemblyName"));
			return references;
		}

		protected override string ReadDefines(XmlElement projectRoot, string configuration, string platform) {
			foreach (XmlElement config in projectRoot.GetElementsByTagName("Config"))
				if (String.IsNullOrEmpty(configuration) || config.GetAttribute("Name") == configuration)
					return config.GetAttribute("DefineConstants");
			return null;
		}
	}
}
