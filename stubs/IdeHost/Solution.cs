// Stand-in for the IDE's solution and project system (EnvDTE.Solution, Projects, Project,
// ProjectItems, ProjectItem; the IDE can't run here) over the files the host is given: a .sln
// opens with the projects it lists (each project's source files from its project file), and a
// single file opens in the Miscellaneous Files project (Solution.MiscFiles.cs). Only the members the package and the core call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using EnvDTE;

namespace IdeHost
{
	/// <summary>The open solution (DTE.Solution): none until a .sln, or a file with no solution (Solution.MiscFiles.cs), is opened.</summary>
	public partial class DteSolution
	{
		static readonly Regex _ProjectLine = new Regex("^Project\\(\"(?<kind>[^\"]*)\"\\)\\s*=\\s*\"(?<name>[^\"]*)\"\\s*,\\s*\"(?<path>[^\"]*)\"");
		const string SolutionFolderKind = "{2150E333-8FDC-42A3-9474-1A3956D46DE8}";
		readonly Dte _Dte;
		readonly List<DteProject> _Projects = new List<DteProject>();
		string _FullName = string.Empty;

		public DteSolution(Dte dte)
		{
			_Dte = dte;
		}

		public IList<DteProject> ProjectList { get { return _Projects; } }

		/// <summary>Opens the solution file with the projects it lists (solution folders aside).</summary>
		public void Open(string FileName)
		{
			string fullName = Path.GetFullPath(FileName);
			string folder = Path.GetDirectoryName(fullName);
			_Projects.Clear();
			foreach (string line in File.ReadAllLines(fullName))
			{
				Match match = _ProjectLine.Match(line.Trim());
				if (!match.Success || string.Equals(match.Groups["kind"].Value, SolutionFolderKind, StringComparison.OrdinalIgnoreCase))
					continue;
				string path = Path.GetFullPath(Path.Combine(folder, match.Groups["path"].Value.Replace('\\', Path.DirectorySeparatorChar)));
				if (File.Exists(path))
					_Projects.Add(new DteProject(_Dte, match.Groups["name"].Value, path, match.Groups["kind"].Value));
			}
			_FullName = fullName;
		}

		public void Close(bool SaveFirst)
		{
			_Projects.Clear();
			_FullName = string.Empty;
			_Temporary = false;
		}

		/// <summary>The project that holds the file, if any.</summary>
		public DteProject FindProject(string fullName)
		{
			foreach (DteProject project in _Projects)
				if (project.FindItem(fullName) != null)
					return project;
			return null;
		}

		public bool get_IsOpen() { return _FullName.Length > 0 || _Temporary; }
		public string get_FullName() { return _FullName; }
		public string get_FileName() { return _FullName; }
		public int get_Count() { return _Projects.Count; }
		public DTE get_DTE() { return _Dte.Object; }
		public DTE get_Parent() { return _Dte.Object; }
		public Projects get_Projects() { return ComStandIn.Create<Projects>(new DteProjects(this)); }
		public Project Item(object index) { return ItemOf(_Projects, index).Proxy; }
		public IEnumerator GetEnumerator() { return Objects(_Projects).GetEnumerator(); }

		public ProjectItem FindProjectItem(string FileName)
		{
			foreach (DteProject project in _Projects)
			{
				DteProjectItem item = project.FindItem(Path.GetFullPath(FileName));
				if (item != null)
					return item.Proxy;
			}
			return null;
		}

		/// <summary>An item by its 1-based index or by its name.</summary>
		internal static T ItemOf<T>(IList<T> items, object index) where T : INamed
		{
			if (index is int)
				return items[(int)index - 1];
			foreach (T item in items)
				if (string.Equals(item.Name, index as string, StringComparison.OrdinalIgnoreCase))
					return item;
			throw new ArgumentException(string.Format("No item named {0}.", index));
		}

		internal static List<object> Objects<T>(IEnumerable<T> items) where T : INamed
		{
			List<object> result = new List<object>();
			foreach (T item in items)
				result.Add(item.ComObject);
			return result;
		}
	}

	interface INamed
	{
		string Name { get; }
		object ComObject { get; }
	}

	/// <summary>The solution's projects (Solution.Projects).</summary>
	public class DteProjects
	{
		readonly DteSolution _Solution;

		public DteProjects(DteSolution solution) { _Solution = solution; }

		public int get_Count() { return _Solution.ProjectList.Count; }
		public Project Item(object index) { return DteSolution.ItemOf(_Solution.ProjectList, index).Proxy; }
		public IEnumerator GetEnumerator() { return DteSolution.Objects(_Solution.ProjectList).GetEnumerator(); }
	}

	/// <summary>
	/// A project of the solution, read from its project file: its source files (Compile items, or
	/// every source file of an SDK-style project; ClCompile and ClInclude items of a C++ project;
	/// Content items, such as a web project's pages, held but not compiled).
	/// </summary>
	public partial class DteProject : INamed
	{
		readonly Dte _Dte;
		readonly string _Name;
		readonly string _FullName;
		readonly string _Kind;
		readonly List<DteProjectItem> _Items = new List<DteProjectItem>();
		readonly XmlDocument _ProjectFile = new XmlDocument();
		Project _Object;

		public DteProject(Dte dte, string name, string fullName, string kind)
		{
			_Dte = dte;
			_Name = name;
			_FullName = fullName;
			_Kind = kind;
			_ProjectFile.Load(fullName);
			string folder = Path.GetDirectoryName(fullName);
			XmlElement root = _ProjectFile.DocumentElement;
			if (root.HasAttribute("Sdk"))
				foreach (string file in Directory.GetFiles(folder, "*" + Path.GetExtension(fullName).Replace("proj", string.Empty), SearchOption.AllDirectories))
					if (!file.Substring(folder.Length).Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar) && !file.Substring(folder.Length).Contains(Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar))
						AddItem(file, true);
			foreach (XmlElement item in Elements(root, "Compile", "ClCompile", "ClInclude", "Content"))
				if (item.HasAttribute("Include"))
					AddItem(Path.GetFullPath(Path.Combine(folder, item.GetAttribute("Include").Replace('\\', Path.DirectorySeparatorChar))), item.LocalName != "ClInclude" && item.LocalName != "Content");
		}

		void AddItem(string file, bool compiled)
		{
			if (FindItem(file) == null)
				_Items.Add(new DteProjectItem(this, file, compiled));
		}

		internal static IEnumerable<XmlElement> Elements(XmlElement root, params string[] names)
		{
			foreach (XmlNode node in root.GetElementsByTagName("*"))
				if (Array.IndexOf(names, node.LocalName) >= 0)
					yield return (XmlElement)node;
		}

		public string Name { get { return _Name; } }
		public object ComObject { get { return Proxy; } }
		public Project Proxy { get { return _Object ?? (_Object = ComStandIn.Create<Project>(this)); } }
		public XmlDocument ProjectFile { get { return _ProjectFile; } }
		public IList<DteProjectItem> Items { get { return _Items; } }
		public Dte Dte { get { return _Dte; } }

		public DteProjectItem FindItem(string fullName)
		{
			foreach (DteProjectItem item in _Items)
				if (string.Equals(item.FullName, fullName, StringComparison.OrdinalIgnoreCase))
					return item;
			return null;
		}

		public string get_FullName() { return _FullName; }
		public string get_FileName() { return _FullName; }
		public string get_UniqueName() { return _FullName; }
		public string get_Kind() { return _Kind; }
		public DTE get_DTE() { return _Dte.Object; }
		public ProjectItems get_ProjectItems() { return ComStandIn.Create<ProjectItems>(new DteProjectItems(this, IsMisc ? _Items : ItemsIn(Path.GetDirectoryName(_FullName)))); }

		/// <summary>
		/// The items in a folder of the project, as the IDE's tree holds them: the files in it and a folder item for each
		/// folder in it that holds files; the project's own folder holds the files that lie outside it too.
		/// </summary>
		internal List<DteProjectItem> ItemsIn(string folder)
		{
			List<DteProjectItem> result = new List<DteProjectItem>();
			foreach (DteProjectItem item in _Items)
			{
				string path = item.FullName;
				if (!path.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
				{
					if (string.Equals(folder, Path.GetDirectoryName(_FullName), StringComparison.OrdinalIgnoreCase))
						result.Add(item);
					continue;
				}
				int end = path.IndexOf(Path.DirectorySeparatorChar, folder.Length + 1);
				if (end < 0)
					result.Add(item);
				else if (!result.Exists(i => string.Equals(i.FullName, path.Substring(0, end + 1), StringComparison.OrdinalIgnoreCase)))
					result.Add(new DteProjectItem(this, path.Substring(0, end + 1)));
			}
			return result;
		}
	}

	/// <summary>The items of a project or of a folder item (ProjectItems).</summary>
	public partial class DteProjectItems
	{
		readonly DteProject _Project;
		readonly IList<DteProjectItem> _Items;

		public DteProjectItems(DteProject project, IList<DteProjectItem> items)
		{
			_Project = project;
			_Items = items;
		}

		public int get_Count() { return _Items.Count; }
		public ProjectItem Item(object index) { return DteSolution.ItemOf(_Items, index).Proxy; }
		public IEnumerator GetEnumerator() { return DteSolution.Objects(_Items).GetEnumerator(); }
		public Project get_ContainingProject() { return _Project.Proxy; }
		public object get_Parent() { return _Project.Proxy; }

		/// <summary>Adds a file on disk to the project: a file of the project's language is compiled, any other only held.</summary>
		public ProjectItem AddFromFile(string FileName)
		{
			string path = Path.GetFullPath(FileName);
			bool compiled = string.Equals(Path.GetExtension(path), Path.GetExtension(_Project.get_FullName()).Replace("proj", string.Empty), StringComparison.OrdinalIgnoreCase);
			return (_Project.FindItem(path) ?? _Project.AddNewItem(path, compiled)).Proxy;
		}
	}

	/// <summary>A file or a folder of a project.</summary>
	public partial class DteProjectItem : INamed
	{
		const string PhysicalFileKind = "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";
		const string PhysicalFolderKind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";
		readonly DteProject _Project;
		readonly bool _Folder;
		string _FullName;
		readonly DteProperties _Properties = new DteProperties();
		ProjectItem _Object;

		/// <summary>A file the project compiles (build action Compile) or only holds (None).</summary>
		public DteProjectItem(DteProject project, string fullName, bool compiled)
		{
			_Project = project;
			_FullName = fullName;
			_Properties.Set("FullPath", fullName);
			_Properties.Set("BuildAction", compiled ? 1 : 0);
			_Properties.Set("CustomTool", string.Empty);
			_Properties.Set("CustomToolNamespace", string.Empty);
		}

		/// <summary>A folder of the project (its path ends with a separator, as the IDE gives it), which holds the items in it.</summary>
		public DteProjectItem(DteProject project, string folder)
		{
			_Project = project;
			_FullName = folder;
			_Folder = true;
			_Properties.Set("FullPath", folder);
		}

		public string Name { get { return Path.GetFileName(_FullName.TrimEnd(Path.DirectorySeparatorChar)); } set { Rename(value); } }
		public string FullName { get { return _FullName; } }
		public object ComObject { get { return Proxy; } }
		public ProjectItem Proxy { get { return _Object ?? (_Object = ComStandIn.Create<ProjectItem>(this)); } }

		public short get_FileCount() { return 1; }
		public string get_FileNames(short index) { return _FullName; }
		public string get_Kind() { return _Folder ? PhysicalFolderKind : PhysicalFileKind; }
		public Project get_ContainingProject() { return _Project.Proxy; }
		public Project get_SubProject() { return null; }
		public DTE get_DTE() { return _Project.Dte.Object; }
		public ProjectItems get_ProjectItems() { return ComStandIn.Create<ProjectItems>(new DteProjectItems(_Project, _Folder ? _Project.ItemsIn(_FullName.TrimEnd(Path.DirectorySeparatorChar)) : new List<DteProjectItem>())); }
		public Properties get_Properties() { return ComStandIn.Create<Properties>(_Properties); }
		public Document get_Document() { return _Project.Dte.DocumentsObject.FindObject(_FullName); }
		/// <summary>Opens the file in a view, as the user does (ItemOperations.OpenFile).</summary>
		public Window Open(string ViewKind) { return new DteItemOperations(_Project.Dte).OpenFile(_FullName, ViewKind); }
	}

	/// <summary>
	/// The solution's build manager (IVsSolutionBuildManager): the sinks told of builds. This
	/// stand-in builds nothing, so they are only kept.
	/// </summary>
	public class VsSolutionBuildManager
	{
		readonly ConnectionPoint _Sinks = new ConnectionPoint();

		public int AdviseUpdateSolutionEvents(Microsoft.VisualStudio.Shell.Interop.IVsUpdateSolutionEvents pIVsUpdateSolutionEvents, out uint pdwCookie)
		{
			_Sinks.Advise(pIVsUpdateSolutionEvents, out pdwCookie);
			return 0;
		}

		public int UnadviseUpdateSolutionEvents(uint dwCookie)
		{
			_Sinks.Unadvise(dwCookie);
			return 0;
		}
	}

	public partial class Dte
	{
		DteSolution _Solution;

		public DteSolution SolutionObject { get { return _Solution ?? (_Solution = new DteSolution(this)); } }

		Solution _SolutionProxy;

		public Solution get_Solution() { return _SolutionProxy ?? (_SolutionProxy = ComStandIn.Create<Solution>(SolutionObject, typeof(EnvDTE80.Solution2))); }
	}
}
