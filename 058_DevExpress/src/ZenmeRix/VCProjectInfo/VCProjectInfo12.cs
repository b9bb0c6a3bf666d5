/*
 * Reads a Visual C++ project's build settings for its active configuration and platform through
 * the VC project engine and exposes them as overridden properties. Every getter walks the same
 * chain on each read: the DTE active configuration, the VCConfiguration whose name matches
 * "configuration|platform", then the compiler or linker tool found by type. Path lists are split
 * on semicolons and commas, expanded through an evaluator bound to the platform, the configuration
 * or the file configuration, and split again. Nothing is cached, so two reads can differ if the
 * active configuration changes between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.VCProjectEngine;
using System.Collections;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using System.Reflection;
using CLRSupportType = DevExpress.CodeRush.VSCore.CLRSupportType;

namespace DevExpress.ZenmeRix.VCProjectInfo
{
	public class VCProjectInfo12 : VCProjectInfo
	{
		/// <summary>
		/// Both characters count as list separators, so "A;B,C" splits into three entries.
		/// </summary>
		char[] Separator = new char[] { ';', ',' };

		#region Constructor
		public VCProjectInfo12(Project project)
			: base(project)
		{
		}
		#endregion
		Configuration GetConfigurtion(Project project)
		{
			if (project == null)
				return null;
			ConfigurationManager configurationManager = project.ConfigurationManager;
			if (configurationManager == null)
				return null;
			Configuration configuration = configurationManager.ActiveConfiguration;
			if (configuration == null)
				return null;
			return configuration;
		}
		VCConfiguration GetVCConfiguration(Project project)
		{
			Configuration configuration = GetConfigurtion(project);
			if (configuration == null)
				return null;
			// Builds the key in the form VCConfiguration.Name uses, for example "Debug" and
			// "Win32" give "Debug|Win32".
			string name = configuration.ConfigurationName + "|" + configuration.PlatformName;
			return GetVCConfiguration(project, name);
		}
		VCConfiguration GetVCConfiguration(Project project, string name)
		{
			if (project == null)
				return null;
			// Returns the first configuration whose name matches exactly, or null if none does.
			foreach (VCConfiguration configuration in (IVCCollection)(project.Object as VCProject).Configurations)
				if (configuration.Name == name)
					return configuration;
			return null;
		}
		VCCLCompilerTool GetVCCLCompilerTool()
		{
			VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			return GetVCCLCompilerTool(vcConfiguration);
		}
		VCCLCompilerTool GetVCCLCompilerTool(VCConfiguration configuration)
		{
			return GetVCFileTool(configuration, typeof(VCCLCompilerTool)) as VCCLCompilerTool;
		}
		object GetVCFileTool(VCConfiguration configuration, Type toolType)
		{
			if (configuration == null)
				return null;
			// Searches FileTools and returns the first entry that is an instance of the requested
			// type; GetVCTool does the same over Tools.
			foreach (object fileTool in configuration.FileTools)
				if (toolType.IsInstanceOfType(fileTool))
					return fileTool;
			return null;
		}
		string[] GetIncludeDirectories(VCPlatform platform)
		{
			string platformDirectories = platform.IncludeDirectories;
			if (platformDirectories == null || platformDirectories.Length == 0)
				return new string[0];
			return GetIncludeDirectories(new VSPlatformMacrosEvaluator12(platform), platformDirectories);
		}
		string[] GetIncludeDirectories(VSMacrosEvaluator evaluator, string pathsStr)
		{
			// Each part is expanded on its own, and the result is split again because one macro
			// can expand to a whole list. For example "$(X);C:\inc", with $(X) expanding to "a;b",
			// gives a, b, C:\inc. Parts that expand to null or empty are dropped, but empty pieces
			// produced by the second split are kept.
			string[] pathParts = pathsStr.Split(Separator);
			int pathPartsLength = pathParts.Length;
			List<string> pathList = new List<string>();
			for (int i = 0; i < pathPartsLength; i++)
			{
				string s = ExpandMacros(evaluator, pathParts[i]);
				if (!string.IsNullOrEmpty(s))
					pathList.AddRange(s.Split(Separator));
			}
			return pathList.ToArray();
		}
		string ExpandMacros(VSMacrosEvaluator evaluator, string s)
		{
			return evaluator.EvaluateAll(s);
		}
		VCFileConfiguration GetFileConfiguration(IVCCollection fileConfigurations, string name)
		{
			if (fileConfigurations == null || name == null || name.Length == 0)
				return null;
			foreach (VCFileConfiguration fileConfiguration in fileConfigurations)
				if (fileConfiguration.Name == name)
					return fileConfiguration;
			return null;
		}
		string[] GetPreprocessorDefinitions(VCConfiguration vcConfiguration)
		{
			VCCLCompilerTool vcCLCompilerTool = GetVCCLCompilerTool(vcConfiguration);
			if (vcCLCompilerTool == null)
				return null;
			string preprocessorDefinitions = vcCLCompilerTool.PreprocessorDefinitions;
			if (preprocessorDefinitions == null || preprocessorDefinitions.Length == 0)
				return null;
			return preprocessorDefinitions.Split(Separator);
		}
		string[] GetPreprocessorDefinitions()
		{
			VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			return GetPreprocessorDefinitions(vcConfiguration);
		}
		string[] GetAdditionalIncludeDirectories()
		{
			VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			if (vcConfiguration == null)
				return null;
			VCPlatform platform = vcConfiguration.Platform as VCPlatform;
			VCCLCompilerTool vcCLCompilerTool = GetVCCLCompilerTool(vcConfiguration);
			return GetAdditionalIncludeDirectories(vcCLCompilerTool, platform);
		}
		string[] GetAdditionalIncludeDirectories(VCCLCompilerTool compilerTool, VCPlatform platform)
		{
			if (compilerTool == null || platform == null)
				return null;
			string additionalIncludeDirectories = compilerTool.AdditionalIncludeDirectories;
			if (additionalIncludeDirectories == null || additionalIncludeDirectories.Length == 0)
				return null;
			// Expansion uses the platform evaluator, not the configuration one, although the
			// setting comes from the configuration's compiler tool.
			string[] directories = GetIncludeDirectories(new VSPlatformMacrosEvaluator12(platform), additionalIncludeDirectories);
			if (directories != null)
			{
				for (int i = 0; i < directories.Length; i++)
					directories[i] = directories[i].Trim("\"".ToCharArray());
			}

			return directories;
		}
		string[] GetIncludeDirectories(VCConfiguration vcConfiguration)
		{
			if (vcConfiguration == null)
				return null;
			VCPlatform platform = vcConfiguration.Platform as VCPlatform;
			if (platform == null)
				return null;
			return GetIncludeDirectories(platform);
		}
		string[] GetIncludeDirectories()
		{
			VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			return GetIncludeDirectories(vcConfiguration);
		}
		VCFileInfo GetVCFileInfo(VCFile file, VCCLCompilerTool compilerTool, VCFileConfiguration fileConfiguration)
		{
			if (file == null)
				return null;
			string filePath = file.FullPath;
			// Defaults are empty arrays, so a file without a compiler tool still produces a
			// VCFileInfo carrying only its path.
			string[] preprocessorDefinitions = new string[0];
			string[] additionalIncludeDirectories = new string[0];
			if (compilerTool != null)
			{
				string s = compilerTool.PreprocessorDefinitions;
				if (s != null)
					preprocessorDefinitions = s.Split(Separator);
				string includes = compilerTool.AdditionalIncludeDirectories;
				if (includes != null)
					additionalIncludeDirectories = GetIncludeDirectories(new VSFileMacrosEvaluator12(fileConfiguration), includes);
			}
			return new VCFileInfo(filePath, preprocessorDefinitions, additionalIncludeDirectories);
		}
		IVCCollection GetFiles(VCProject project)
		{
			if (project == null)
				return null;
			Type t = typeof(VCProject);
			// The property is read by reflection under the lowercase name first and then the
			// capitalised one; a missing property on both makes prop null.
			PropertyInfo prop = t.GetProperty("files");
			if (prop == null)
				prop = t.GetProperty("Files");
			return (IVCCollection)prop.GetValue(project, null);
		}
		VCFileInfo[] GetFiles(Project project, VCConfiguration vcConfiguration)
		{
			VCProject vcProject = project.Object as VCProject;
			IVCCollection vcFiles = GetFiles(vcProject);
			if (vcFiles == null)
				return null;
			ArrayList list = new ArrayList();
			foreach (VCFile file in vcFiles)
				if (file.FileConfigurations is IVCCollection)
				{
					VCFileConfiguration fileConfig = GetFileConfiguration((IVCCollection)file.FileConfigurations, vcConfiguration.Name);
					if (fileConfig == null)
						return null;
					try
					{
						if (fileConfig.ExcludedFromBuild)
							continue;
					}
					catch (Exception ex)
					{
						DevExpress.CodeRush.Diagnostics.Core.Log.SendException("Exception was thrown while trying to access fileConfiguration.ExcludedFromBuild", ex);
						// A file whose exclusion flag cannot be read is logged and left out, the
						// same as an excluded file.
						continue;
					}

					VCCLCompilerTool compilerTool = null;
					try
					{
						compilerTool = fileConfig.Tool as VCCLCompilerTool;
					}
					catch (Exception ex)
					{
						// If the tool cannot be read, the file is still added, with a null
						// compiler tool and therefore empty definition and include lists.
						DevExpress.CodeRush.Diagnostics.Core.Log.SendException("Exception was thrown while trying to access VCFileConfiguration.Tool", ex);
					}
					VCFileInfo fileInfo = GetVCFileInfo(file, compilerTool, fileConfig);
					if (fileInfo != null)
						list.Add(fileInfo);
				}
			return (VCFileInfo[])list.ToArray(typeof(VCFileInfo));
		}
		VCFileInfo[] GetFiles()
		{
			VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			return GetFiles(Project, vcConfiguration);
		}
		object GetVCTool(VCConfiguration configuration, Type toolType)
		{
			if (configuration == null)
				return null;
			foreach (object tool in (IVCCollection)configuration.Tools)
				if (toolType.IsInstanceOfType(tool))
					return tool;
			return null;
		}
		VCLinkerTool GetVCLinkerTool(VCConfiguration configuration)
		{
			return GetVCTool(configuration, typeof(VCLinkerTool)) as VCLinkerTool;
		}
		Hashtable GetPredefinedMacros()
		{
			// A new table on each call. Keys are macro names and values are null; _WIN32 is always
			// present.
			Hashtable predefinedMacros = new Hashtable();
			VCConfiguration configuration = GetVCConfiguration(Project);
			AddDefinitionToHashtable(predefinedMacros, "_WIN32", null);
			LoadMacrosFromCompiler(predefinedMacros, GetVCCLCompilerTool(configuration));
			LoadMacrosFromLinker(predefinedMacros, GetVCLinkerTool(configuration));
			return predefinedMacros;
		}
		void LoadMacrosFromCompiler(Hashtable predefinedMacros, VCCLCompilerTool compiler)
		{
			if (predefinedMacros == null || compiler == null)
				return;
			GetCompileLanguage(predefinedMacros, compiler);
		}
		void GetCompileLanguage(Hashtable table, VCCLCompilerTool compiler)
		{
			if (table == null || compiler == null)
				return;
			CompileAsOptions option = compiler.CompileAs;
			// Any setting other than compileAsC, including the default, adds __cplusplus.
			if (option != CompileAsOptions.compileAsC)
				AddDefinitionToHashtable(table, "__cplusplus", null);
		}
		void AddDefinitionToHashtable(Hashtable table, string name, string value)
		{
			if (table == null || name == null)
				return;
			// The Contains check is needed because Hashtable.Add throws on a duplicate key; a
			// repeated name overwrites the earlier value instead.
			if (table.Contains(name))
				table[name] = value;
			else
				table.Add(name, value);
		}
		void LoadMacrosFromLinker(Hashtable predefinedMacros, VCLinkerTool linker)
		{
			if (predefinedMacros == null || linker == null)
				return;
			GetTargetPlatform(predefinedMacros, linker);
		}
		void GetTargetPlatform(Hashtable table, VCLinkerTool linker)
		{
			if (table == null || linker == null)
				return;
			switch (linker.TargetMachine)
			{
				// An unset target machine is treated as x86; other machine types add no platform
				// macro.
				case machineTypeOption.machineNotSet:
				case machineTypeOption.machineX86:
					AddDefinitionToHashtable(table, "_M_IX86", null);
					break;
				case machineTypeOption.machineIA64:
					AddDefinitionToHashtable(table, "_M_IA64", null);
					break;
				case machineTypeOption.machineAMD64:
					AddDefinitionToHashtable(table, "_M_X64", null);
					break;
			}
		}
		string GetOutputFilePath()
		{
			VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			if (vcConfiguration == null)
				return String.Empty;
			VCLinkerTool linker = GetVCLinkerTool(vcConfiguration);
			if (linker == null)
				return String.Empty;
			string outputFilePath = linker.OutputFile;
			// The linker's output path is expanded with the configuration evaluator, which
			// resolves macros such as the output directory for this configuration.
			VSMacrosEvaluator evaluator = new VSConfigurationMacrosEvaluator12(vcConfiguration);
			return ExpandMacros(evaluator, outputFilePath);
		}
		bool GetCompileAsNativeFlag()
		{
			return GetSupportType() == CLRSupportType.NoCLR;
		}
		/// <summary>
		/// True only for the old-syntax managed option; every other value, or a missing compiler
		/// tool, gives false.
		/// </summary>
		bool GetCompileAsOldSyntax()
		{
			return GetSupportType() == CLRSupportType.OldSyntaxCLR;
		}
		/// <summary>
		/// Maps the compiler's CompileAsManaged value to the CLRSupportType of the same kind. With
		/// no compiler tool the result is Pure, so CompileAsNative is then false.
		/// </summary>
		CLRSupportType GetSupportType()
		{
			VCCLCompilerTool compilerTool = GetVCCLCompilerTool();
			if (compilerTool == null)
				return CLRSupportType.PureCLR;
			switch (compilerTool.CompileAsManaged)
			{
				case compileAsManagedOptions.managedNotSet:
					return CLRSupportType.NoCLR;
				case compileAsManagedOptions.managedAssembly:
					return CLRSupportType.CLR;
				case compileAsManagedOptions.managedAssemblyOldSyntax:
					return CLRSupportType.OldSyntaxCLR;
				case compileAsManagedOptions.managedAssemblyPure:
					return CLRSupportType.PureCLR;
				case compileAsManagedOptions.managedAssemblySafe:
					return CLRSupportType.SafeCLR;
				default:
					return CLRSupportType.PureCLR;
			}
		}
		#region Properties
		/// <summary>
		/// Each getter below recomputes its value from the project on every access.
		/// </summary>
		public override string[] PreprocessorDefinitions
		{
			get { return GetPreprocessorDefinitions(); }
		}
		public override string[] AdditionalIncludeDirectories
		{
			get { return GetAdditionalIncludeDirectories(); }
		}
		public override string[] IncludeDirectories
		{
			get { return GetIncludeDirectories(); }
		}
		public override VCFileInfo[] Files
		{
			get { return GetFiles(); }
		}
		public override Hashtable PredefinedMacros
		{
			get { return GetPredefinedMacros(); }
		}
		public override string OutputFilePath
		{
			get { return GetOutputFilePath(); }
		}
		public override bool CompileAsNative
		{
			get { return GetCompileAsNativeFlag(); }
		}
		public override bool CompileAsOldSyntax
		{
			get { return GetCompileAsOldSyntax(); }
		}
		public override DevExpress.CodeRush.VSCore.CLRSupportType CLRSupport
		{
			get { return GetSupportType(); }
		}
		#endregion
	}
}
