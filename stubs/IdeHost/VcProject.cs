// Stand-in for the IDE's C++ project model (Microsoft.VisualStudio.VCProjectEngine; the IDE can't run
// here): a .vcxproj of the open solution as the VC project engine shows it (Project.Object): its
// configurations ("Debug|Win32"), each with its platform (include path), compiler (preprocessor
// definitions, include directories, C or C++, CLR support) and linker (output file, target machine),
// and its files with their configurations (excluded from the build or not). Values are the project
// file's; macros ($(Configuration), $(ProjectDir), the project's properties, ...) are expanded by
// Evaluate. Only the members 057 and 058 read are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.VisualStudio.VCProjectEngine;

namespace IdeHost
{
	/// <summary>A collection of the VC model (IVCCollection), indexed from 1.</summary>
	public class VcCollection
	{
		readonly IList _Items;

		public VcCollection(IList items) { _Items = items; }

		public int get_Count() { return _Items.Count; }
		public object Item(object index) { return _Items[(int)index - 1]; }
		public IEnumerator GetEnumerator() { return _Items.GetEnumerator(); }
	}

	/// <summary>The C++ project (VCProject) of a .vcxproj.</summary>
	public class VcProject
	{
		readonly DteProject _Project;
		readonly List<VcConfiguration> _Configurations = new List<VcConfiguration>();
		readonly List<object> _Files = new List<object>();

		public VcProject(DteProject project)
		{
			_Project = project;
			XmlElement root = project.ProjectFile.DocumentElement;
			foreach (XmlElement item in DteProject.Elements(root, "ProjectConfiguration"))
				_Configurations.Add(new VcConfiguration(project, DteConfiguration.ChildText(item, "Configuration"), DteConfiguration.ChildText(item, "Platform")));
			// A project file with no ProjectConfiguration item has the active configuration alone.
			if (_Configurations.Count == 0)
				_Configurations.Add(new VcConfiguration(project, project.Configuration.Name, project.Configuration.Platform));
			foreach (DteProjectItem file in project.Items)
				_Files.Add(ComStandIn.Create<VCFile>(new VcFile(this, file.FullName)));
		}

		public IList<VcConfiguration> ConfigurationList { get { return _Configurations; } }
		public DteProject Project { get { return _Project; } }

		public string get_Name() { return _Project.Name; }
		public object get_Configurations()
		{
			List<object> configurations = new List<object>();
			foreach (VcConfiguration configuration in _Configurations)
				configurations.Add(ComStandIn.Create<VCConfiguration>(configuration));
			return ComStandIn.Create<IVCCollection>(new VcCollection(configurations));
		}
		public object get_Files() { return ComStandIn.Create<IVCCollection>(new VcCollection(_Files)); }
	}

	/// <summary>
	/// A configuration of a C++ project: the project file's settings for it (the groups with no
	/// condition and those conditioned on it), its tools and its platform.
	/// </summary>
	public class VcConfiguration
	{
		static readonly Regex _Macro = new Regex(@"\$\((?<name>[A-Za-z_][A-Za-z0-9_]*)\)");
		readonly Dictionary<string, string> _Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, string> _Compiler = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, string> _Linker = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public readonly string ConfigurationName;
		public readonly string PlatformName;
		public readonly object CompilerTool;
		readonly object _LinkerTool;
		readonly object _Platform;

		public VcConfiguration(DteProject project, string configuration, string platform)
		{
			ConfigurationName = configuration;
			PlatformName = platform;
			string projectFile = project.get_FullName();
			_Properties["Configuration"] = configuration;
			_Properties["Platform"] = platform;
			_Properties["ProjectName"] = project.Name;
			_Properties["ProjectDir"] = Path.GetDirectoryName(projectFile) + Path.DirectorySeparatorChar;
			_Properties["SolutionDir"] = Path.GetDirectoryName(project.Dte.SolutionObject.get_FullName()) + Path.DirectorySeparatorChar;
			_Properties["TargetName"] = project.Name;
			_Properties["OutDir"] = "$(SolutionDir)$(Configuration)" + Path.DirectorySeparatorChar;
			string key = "'" + configuration + "|" + platform + "'";
			foreach (XmlElement group in DteProject.Elements(project.ProjectFile.DocumentElement, "PropertyGroup", "ItemDefinitionGroup"))
			{
				string condition = group.GetAttribute("Condition");
				if (condition.Length > 0 && condition.Replace(" ", string.Empty).IndexOf(key, StringComparison.OrdinalIgnoreCase) < 0)
					continue;
				foreach (XmlNode node in group.ChildNodes)
				{
					if (!(node is XmlElement))
						continue;
					if (group.LocalName == "PropertyGroup")
						_Properties[node.LocalName] = node.InnerText.Trim();
					else if (node.LocalName == "ClCompile" || node.LocalName == "Link")
						foreach (XmlNode setting in node.ChildNodes)
							if (setting is XmlElement)
								(node.LocalName == "ClCompile" ? _Compiler : _Linker)[setting.LocalName] = setting.InnerText.Trim();
				}
			}
			if (!_Properties.ContainsKey("TargetExt"))
				_Properties["TargetExt"] = Setting(_Properties, "ConfigurationType") == "DynamicLibrary" ? ".dll" : Setting(_Properties, "ConfigurationType") == "StaticLibrary" ? ".lib" : ".exe";
			CompilerTool = ComStandIn.Create<VCCLCompilerTool>(new VcCompilerTool(_Compiler, Setting(_Properties, "CLRSupport")));
			_LinkerTool = ComStandIn.Create<VCLinkerTool>(new VcLinkerTool(_Linker));
			_Platform = ComStandIn.Create<VCPlatform>(new VcPlatform(this, Setting(_Properties, "IncludePath")));
		}

		static string Setting(Dictionary<string, string> settings, string name)
		{
			string value;
			return settings.TryGetValue(name, out value) ? value : null;
		}

		/// <summary>A setting without the value inherited from the defaults (%(Name)).</summary>
		internal static string Own(Dictionary<string, string> settings, string name)
		{
			string value = Setting(settings, name);
			if (value == null)
				return null;
			return string.Join(";", Array.FindAll(value.Split(';'), part => part.Trim().Length > 0 && part.Trim() != "%(" + name + ")"));
		}

		public string get_Name() { return ConfigurationName + "|" + PlatformName; }
		public string get_ConfigurationName() { return ConfigurationName; }
		public object get_Platform() { return _Platform; }
		public object get_Tools() { return ComStandIn.Create<IVCCollection>(new VcCollection(new object[] { CompilerTool, _LinkerTool })); }
		public object get_FileTools() { return ComStandIn.Create<IVCCollection>(new VcCollection(new object[] { CompilerTool })); }

		/// <summary>Expands the configuration's macros; an unknown macro stays as it is.</summary>
		public string Evaluate(string In)
		{
			if (In == null)
				return null;
			for (int depth = 0; depth < 8 && _Macro.IsMatch(In); depth++)
			{
				string expanded = _Macro.Replace(In, match => Setting(_Properties, match.Groups["name"].Value) ?? match.Value);
				if (expanded == In)
					break;
				In = expanded;
			}
			return In;
		}
	}

	/// <summary>The compiler's settings of a configuration (VCCLCompilerTool).</summary>
	public class VcCompilerTool
	{
		readonly Dictionary<string, string> _Settings;
		readonly string _ClrSupport;

		public VcCompilerTool(Dictionary<string, string> settings, string clrSupport)
		{
			_Settings = settings;
			_ClrSupport = clrSupport;
		}

		public string get_PreprocessorDefinitions() { return VcConfiguration.Own(_Settings, "PreprocessorDefinitions"); }
		public string get_AdditionalIncludeDirectories() { return VcConfiguration.Own(_Settings, "AdditionalIncludeDirectories"); }

		public CompileAsOptions get_CompileAs()
		{
			switch (VcConfiguration.Own(_Settings, "CompileAs"))
			{
				case "CompileAsC": return CompileAsOptions.compileAsC;
				case "CompileAsCpp": return CompileAsOptions.compileAsCPlusPlus;
				default: return CompileAsOptions.compileAsDefault;
			}
		}

		/// <summary>From the configuration's CLR support (true, Pure, Safe, OldSyntax).</summary>
		public compileAsManagedOptions get_CompileAsManaged()
		{
			switch ((_ClrSupport ?? string.Empty).ToLowerInvariant())
			{
				case "true": return compileAsManagedOptions.managedAssembly;
				case "pure": return compileAsManagedOptions.managedAssemblyPure;
				case "safe": return compileAsManagedOptions.managedAssemblySafe;
				case "oldsyntax": return compileAsManagedOptions.managedAssemblyOldSyntax;
				default: return compileAsManagedOptions.managedNotSet;
			}
		}
	}

	/// <summary>The linker's settings of a configuration (VCLinkerTool).</summary>
	public class VcLinkerTool
	{
		readonly Dictionary<string, string> _Settings;

		public VcLinkerTool(Dictionary<string, string> settings) { _Settings = settings; }

		public string get_OutputFile() { return VcConfiguration.Own(_Settings, "OutputFile") ?? "$(OutDir)$(TargetName)$(TargetExt)"; }

		public machineTypeOption get_TargetMachine()
		{
			switch (VcConfiguration.Own(_Settings, "TargetMachine"))
			{
				case "MachineX86": return machineTypeOption.machineX86;
				case "MachineX64": return machineTypeOption.machineAMD64;
				case "MachineARM": return machineTypeOption.machineARM;
				default: return machineTypeOption.machineNotSet;
			}
		}
	}

	/// <summary>The platform of a configuration (VCPlatform): its include path and macros.</summary>
	public class VcPlatform
	{
		readonly VcConfiguration _Configuration;
		readonly string _IncludePath;

		public VcPlatform(VcConfiguration configuration, string includePath)
		{
			_Configuration = configuration;
			_IncludePath = includePath;
		}

		public string get_IncludeDirectories() { return _IncludePath; }
		public string Evaluate(string In) { return _Configuration.Evaluate(In); }
	}

	/// <summary>A file of a C++ project (VCFile) and its configurations.</summary>
	public class VcFile
	{
		readonly string _FullPath;
		readonly List<object> _Configurations = new List<object>();

		public VcFile(VcProject project, string fullPath)
		{
			_FullPath = fullPath;
			XmlElement item = FindItem(project, fullPath);
			foreach (VcConfiguration configuration in project.ConfigurationList)
			{
				bool excluded = false;
				if (item != null)
					foreach (XmlNode node in item.ChildNodes)
						if (node.LocalName == "ExcludedFromBuild" && string.Equals(node.InnerText.Trim(), "true", StringComparison.OrdinalIgnoreCase))
						{
							string condition = ((XmlElement)node).GetAttribute("Condition").Replace(" ", string.Empty);
							excluded |= condition.Length == 0 || condition.IndexOf("'" + configuration.get_Name() + "'", StringComparison.OrdinalIgnoreCase) >= 0;
						}
				_Configurations.Add(ComStandIn.Create<VCFileConfiguration>(new VcFileConfiguration(configuration, excluded)));
			}
		}

		static XmlElement FindItem(VcProject project, string fullPath)
		{
			string folder = Path.GetDirectoryName(project.Project.get_FullName());
			foreach (XmlElement item in DteProject.Elements(project.Project.ProjectFile.DocumentElement, "ClCompile", "ClInclude"))
				if (item.HasAttribute("Include") && string.Equals(Path.GetFullPath(Path.Combine(folder, item.GetAttribute("Include").Replace('\\', Path.DirectorySeparatorChar))), fullPath, StringComparison.OrdinalIgnoreCase))
					return item;
			return null;
		}

		public string get_FullPath() { return _FullPath; }
		public string get_Name() { return Path.GetFileName(_FullPath); }
		public object get_FileConfigurations() { return ComStandIn.Create<IVCCollection>(new VcCollection(_Configurations)); }
	}

	/// <summary>A file's settings in one configuration (VCFileConfiguration).</summary>
	public class VcFileConfiguration
	{
		readonly VcConfiguration _Configuration;
		readonly bool _Excluded;

		public VcFileConfiguration(VcConfiguration configuration, bool excluded)
		{
			_Configuration = configuration;
			_Excluded = excluded;
		}

		public string get_Name() { return _Configuration.get_Name(); }
		public bool get_ExcludedFromBuild() { return _Excluded; }
		public object get_Tool() { return _Configuration.CompilerTool; }
		public string Evaluate(string In) { return _Configuration.Evaluate(In); }
	}

	public partial class DteProject
	{
		object _AutomationObject;

		/// <summary>The project's automation object: none for the Miscellaneous Files project, the C++ project model for a .vcxproj, else the language project (References.cs).</summary>
		public object get_Object()
		{
			if (IsMisc)
				return null;
			if (_AutomationObject == null && string.Equals(Path.GetExtension(get_FullName()), ".vcxproj", StringComparison.OrdinalIgnoreCase))
				_AutomationObject = ComStandIn.Create<VCProject>(new VcProject(this));
			else if (_AutomationObject == null)
				_AutomationObject = ComStandIn.Create<VSLangProj.VSProject>(new LangProject(this));
			return _AutomationObject;
		}
	}
}
