// Stand-in for the IDE's project system (VSLangProj.VSProject, References, Reference, Imports; the IDE can't run here):
// a Visual Basic project's imports, and a C# or Visual Basic project's assembly references, as the IDE resolves them
// for its build: the Reference items of the project file (by their HintPath; a framework assembly named alone from
// the runtime's folder) and, for packages, the compile
// assemblies the last restore chose (obj/project.assets.json). The core's project loader reads them, so the
// test-framework plug-ins see which framework a project uses and where it is.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Xml;
using System.Xml.Linq;
using VSLangProj;

namespace IdeHost
{
	/// <summary>The language project of a C# or Visual Basic project (Project.Object).</summary>
	public class LangProject
	{
		readonly DteProject _Project;
		List<DteReference> _References;
		VSProjectEvents _Events;

		public LangProject(DteProject project) { _Project = project; }

		public EnvDTE.Project get_Project() { return _Project.Proxy; }

		/// <summary>The events of the project's references and imports (the stand-in changes neither while it runs).</summary>
		public VSProjectEvents get_Events() { return _Events ?? (_Events = ComStandIn.Create<VSProjectEvents>(new LangProjectEvents())); }

		/// <summary>
		/// The namespaces every file of the project imports (Visual Basic's project imports): those an SDK-style Visual Basic
		/// project imports by default, then the project file's Import items.
		/// </summary>
		public Imports get_Imports()
		{
			var imports = new List<string>();
			if (_Project.ProjectFile.DocumentElement.HasAttribute("Sdk") && _Project.get_FullName().EndsWith(".vbproj", StringComparison.OrdinalIgnoreCase))
				imports.AddRange(new[] { "Microsoft.VisualBasic", "System", "System.Collections", "System.Collections.Generic", "System.Diagnostics", "System.Linq", "System.Xml.Linq", "System.Threading.Tasks" });
			foreach (XmlElement item in DteProject.Elements(_Project.ProjectFile.DocumentElement, "Import"))
				if (item.HasAttribute("Include") && !imports.Contains(item.GetAttribute("Include")))
					imports.Add(item.GetAttribute("Include"));
			return ComStandIn.Create<Imports>(new DteImports(imports));
		}

		public References get_References()
		{
			if (_References == null)
				_References = Resolve(_Project);
			return ComStandIn.Create<References>(new DteReferences(_References));
		}

		static List<DteReference> Resolve(DteProject project)
		{
			var result = new List<DteReference>();
			string folder = Path.GetDirectoryName(project.get_FullName());
			foreach (XmlElement item in DteProject.Elements(project.ProjectFile.DocumentElement, "Reference"))
			{
				string hint = DteConfiguration.ChildText(item, "HintPath");
				if (hint != null)
					Add(result, Path.GetFullPath(Path.Combine(folder, hint.Replace('\\', Path.DirectorySeparatorChar))));
				else // a framework assembly, named alone, is found beside the runtime's own
					Add(result, Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), item.GetAttribute("Include").Split(',')[0].Trim() + ".dll"));
			}
			string assets = Path.Combine(folder, "obj", "project.assets.json");
			if (File.Exists(assets))
				foreach (string file in PackageAssemblies(assets))
					Add(result, file);
			return result;
		}

		static void Add(List<DteReference> references, string path)
		{
			if (File.Exists(path) && !references.Any(r => string.Equals(r.Path, path, StringComparison.OrdinalIgnoreCase)))
				references.Add(new DteReference(path));
		}

		/// <summary>The compile assemblies of the packages the restore chose for the project's (first) framework.</summary>
		static IEnumerable<string> PackageAssemblies(string assetsFile)
		{
			XElement root;
			using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(File.ReadAllBytes(assetsFile), XmlDictionaryReaderQuotas.Max))
				root = XElement.Load(reader);
			string packages = root.Element("packageFolders")?.Elements().Select(Key).FirstOrDefault();
			XElement target = root.Element("targets")?.Elements().FirstOrDefault();
			XElement libraries = root.Element("libraries");
			if (packages == null || target == null || libraries == null)
				yield break;
			foreach (XElement package in target.Elements())
			{
				XElement library = libraries.Elements().FirstOrDefault(l => Key(l) == Key(package));
				string path = library?.Element("path")?.Value;
				XElement compile = package.Element("compile");
				if (path == null || compile == null)
					continue;
				foreach (string file in compile.Elements().Select(Key))
					if (file.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
						yield return Path.Combine(packages, path, file.Replace('/', Path.DirectorySeparatorChar));
			}
		}

		// A JSON member whose name is no XML name is an <item item="name"> element.
		static string Key(XElement element)
		{
			return (string)element.Attribute("item") ?? element.Name.LocalName;
		}
	}

	public class LangProjectEvents
	{
		readonly ReferencesEvents _References = ComStandIn.Create<ReferencesEvents>(new EventSource());
		readonly ImportsEvents _Imports = ComStandIn.Create<ImportsEvents>(new EventSource());

		public ReferencesEvents get_ReferencesEvents() { return _References; }
		public ImportsEvents get_ImportsEvents() { return _Imports; }
	}

	/// <summary>A project's imported namespaces (VSProject.Imports), counted from 1.</summary>
	public class DteImports
	{
		readonly List<string> _Imports;

		public DteImports(List<string> imports) { _Imports = imports; }

		public int get_Count() { return _Imports.Count; }
		public string Item(int lIndex) { return _Imports[lIndex - 1]; }
		public IEnumerator GetEnumerator() { return _Imports.GetEnumerator(); }
	}

	/// <summary>A project's references (VSProject.References).</summary>
	public class DteReferences
	{
		readonly List<DteReference> _References;

		public DteReferences(List<DteReference> references) { _References = references; }

		public int get_Count() { return _References.Count; }
		public Reference Item(object index) { return DteSolution.ItemOf(_References, index).Proxy; }
		public IEnumerator GetEnumerator() { return DteSolution.Objects(_References).GetEnumerator(); }
		public Reference Find(string bstrIdentity) { return _References.FirstOrDefault(r => string.Equals(r.Name, bstrIdentity, StringComparison.OrdinalIgnoreCase))?.Proxy; }
	}

	/// <summary>An assembly reference, resolved to its file: its name and version are the assembly's.</summary>
	public class DteReference : INamed
	{
		readonly AssemblyName _Assembly;
		Reference _Object;

		public DteReference(string path)
		{
			Path = path;
			_Assembly = AssemblyName.GetAssemblyName(path);
		}

		public string Path { get; }
		public string Name { get { return _Assembly.Name; } }
		public object ComObject { get { return Proxy; } }
		public Reference Proxy { get { return _Object ?? (_Object = ComStandIn.Create<Reference>(this)); } }

		public string get_Identity() { return Name; }
		public string get_Version() { return _Assembly.Version.ToString(); }
		public int get_MajorVersion() { return _Assembly.Version.Major; }
		public int get_MinorVersion() { return _Assembly.Version.Minor; }
		public int get_BuildNumber() { return _Assembly.Version.Build; }
		public int get_RevisionNumber() { return _Assembly.Version.Revision; }
		public string get_Culture() { return _Assembly.CultureName ?? string.Empty; }
		public string get_PublicKeyToken() { return string.Concat((_Assembly.GetPublicKeyToken() ?? new byte[0]).Select(b => b.ToString("X2"))); }
		public bool get_StrongName() { return (_Assembly.GetPublicKeyToken() ?? new byte[0]).Length > 0; }
		public prjReferenceType get_Type() { return prjReferenceType.prjReferenceTypeAssembly; }
		public EnvDTE.Project get_SourceProject() { return null; }
	}
}

namespace IdeHost
{
	public partial class DteProject
	{
		/// <summary>
		/// What the IDE tells of a project's build beside what its file sets: its output file's name (OutputFileName:
		/// the assembly's name, from the project's name by default, and the extension of its output type), its
		/// conditional compilation symbols (none, or the SDK's for the configuration and framework) and, for an
		/// SDK-style project, the SDK's default output folder (bin/(configuration)/(target framework)/).
		/// </summary>
		void AddOutputDefaults(DteProperties projectProperties, DteConfiguration configuration)
		{
			XmlElement root = ProjectFile.DocumentElement;
			string assemblyName = Value(root, "AssemblyName") ?? Path.GetFileNameWithoutExtension(get_FullName());
			string outputType = Value(root, "OutputType") ?? "Library";
			bool exe = outputType.Equals("Exe", StringComparison.OrdinalIgnoreCase) || outputType.Equals("WinExe", StringComparison.OrdinalIgnoreCase);
			projectProperties.Set("OutputFileName", assemblyName + (exe ? ".exe" : ".dll"));
			// A project that names no root namespace has its own name as one, as the IDE gives it.
			if (Value(root, "RootNamespace") == null)
				projectProperties.Set("RootNamespace", RootNamespace);
			// An SDK-style Visual Basic project infers local types unless it says otherwise (the SDK's OptionInfer On).
			if (root.HasAttribute("Sdk") && get_FullName().EndsWith(".vbproj", StringComparison.OrdinalIgnoreCase) && Value(root, "OptionInfer") == null)
				projectProperties.Set("OptionInfer", 1);
			string framework = Value(root, "TargetFramework");
			if (Value(root, "DefineConstants") == null)
				configuration.Properties.Set("DefineConstants", !root.HasAttribute("Sdk") ? string.Empty
					: (configuration.Name == "Debug" ? "DEBUG;TRACE" : "TRACE") + (framework != null && framework.StartsWith("net4") ? ";NETFRAMEWORK;" + framework.ToUpperInvariant() : string.Empty));
			if (!root.HasAttribute("Sdk") || Value(root, "OutputPath") != null)
				return;
			string separator = Path.DirectorySeparatorChar.ToString();
			bool appendFramework = framework != null && !string.Equals(Value(root, "AppendTargetFrameworkToOutputPath"), "false", StringComparison.OrdinalIgnoreCase);
			configuration.Properties.Set("OutputPath", "bin" + separator + configuration.Name + separator + (appendFramework ? framework + separator : string.Empty));
		}

		static string Value(XmlElement root, string property)
		{
			foreach (XmlElement element in Elements(root, property))
				if (element.ParentNode != null && element.ParentNode.LocalName == "PropertyGroup")
					return element.InnerText.Trim();
			return null;
		}
	}
}
