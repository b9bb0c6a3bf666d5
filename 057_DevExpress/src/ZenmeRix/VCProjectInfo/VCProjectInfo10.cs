using System;
using System.Collections;
using EnvDTE;
using Microsoft.VisualStudio.VCProjectEngine;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.VSCore;
namespace DevExpress.ZenmeRix.VCProjectInfo {
	/// <summary>
	/// A class that provides operations with the VC++ 2010 Project data.
	/// </summary>
	public class VCProjectInfo10 : VCProjectInfo {
		/// <summary>
		/// Both ';' and ',' split list values, so "A;B,C" yields three entries; an entry that
		/// itself holds a comma is split too.
		/// </summary>
		char[] Separator = new char[] { ';', ',' };
		/// <summary>
		/// Initializes a new instance of the VCProjectInfo10 class with the specified project.
		/// </summary>
		/// <param name="project">The VC++ 2010 project.</param>
		public VCProjectInfo10(Project project) : base(project) { }
		/// <summary>
		/// Any missing link in the project, manager and active configuration chain gives null
		/// rather than an exception.
		/// </summary>
		private Configuration GetConfigurtion(Project project) {
			if(project == null)
				return null;
			ConfigurationManager manager = project.ConfigurationManager;
			if(manager == null)
				return null;
			Configuration configuration = manager.ActiveConfiguration;
			return configuration;
		}
		private VCConfiguration GetVCConfiguration(Project project) {
			Configuration configuration = GetConfigurtion(project);
			if(configuration == null)
				return null;
			// VC configurations are matched by "Configuration|Platform", for example
			// "Debug|Win32".
			string name = configuration.ConfigurationName + "|" + configuration.PlatformName;
			return GetVCConfiguration(project, name);
		}
		private VCConfiguration GetVCConfiguration(Project project, string name) {
			if(project == null)
				return null;
			// Assumes project.Object is a VCProject; for any other project the cast yields null
			// and the enumeration throws.
			foreach(VCConfiguration vcConfiguration in (IVCCollection)(project.Object as VCProject).Configurations)
				if(vcConfiguration.Name == name)
					return vcConfiguration;
			return null;
		}
		private VCCLCompilerTool GetVCCLCompilerTool() {
			VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			return GetVCCLCompilerTool(vcConfiguration);
		}
		private VCCLCompilerTool GetVCCLCompilerTool(VCConfiguration configuration) {
			return GetVCFileTool(configuration, typeof(VCCLCompilerTool)) as VCCLCompilerTool;
		}
		/// <summary>
		/// FileTools is searched, not Tools, so only per-file tools such as the compiler are found
		/// here; the linker comes from GetVCTool.
		/// </summary>
		private object GetVCFileTool(VCConfiguration configuration, Type toolType) {
			if(configuration == null) 
				return null;
			foreach(object tool in configuration.FileTools)
				if(toolType.IsInstanceOfType(tool))
					return tool;
			return null;
		}
		private string[] GetIncludeDirectories(VCPlatform platform) {
			string includeDirs = platform.IncludeDirectories;
			if(includeDirs == null || includeDirs.Length == 0)
				return new string[0];
			return GetIncludeDirectories(new VSPlatformMacrosEvaluator10(platform), includeDirs);
		}
		/// <summary>
		/// Each entry is split again after expansion because a macro can expand to a list, for
		/// example "$(X);C:\inc" with X = "a;b" gives a, b, C:\inc. Entries that expand to empty
		/// are dropped.
		/// </summary>
		private string[] GetIncludeDirectories(VSMacrosEvaluator evaluator, string pathsStr) {
			string[] paths = pathsStr.Split(Separator);
			int size = paths.Length;
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			for(int i = 0; i < size; i++) {
				string str = ExpandMacros(evaluator, paths[i]);
				if(!string.IsNullOrEmpty(str))
					list.AddRange(str.Split(Separator));
			}
			return list.ToArray();
		}
		private string ExpandMacros(VSMacrosEvaluator evaluator, string s) {
			return evaluator.EvaluateAll(s);
		}
		private VCFileConfiguration GetFileConfiguration(IVCCollection fileConfigurations, string name) {
			// A null or empty name never matches, so callers get null instead of a first-match
			// guess.
			if(fileConfigurations == null || name == null || name.Length == 0)
				return null;
			foreach(VCFileConfiguration fileConfiguration in fileConfigurations) {
				if(fileConfiguration.Name == name)
					return fileConfiguration;
			}
			return null;
		}
		/// <summary>
		/// Returns null, not an empty array, when there is no compiler tool or the setting is
		/// empty.
		/// </summary>
		private string[] GetPreprocessorDefinitions(VCConfiguration vcConfiguration) {
			VCCLCompilerTool vcTool = GetVCCLCompilerTool(vcConfiguration);
			if(vcTool == null) 
				return null;
			string defs = vcTool.PreprocessorDefinitions;
			if(defs == null || defs.Length == 0)
				return null;
			return defs.Split(Separator);
		}
		private string[] GetPreprocessorDefinitions() {
			VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			return GetPreprocessorDefinitions(vcConfiguration);
		}
		private string[] GetAdditionalIncludeDirectories() {
			VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			if(vcConfiguration == null)
				return null;
			VCPlatform platform = vcConfiguration.Platform as VCPlatform;
			VCCLCompilerTool compilerTool = GetVCCLCompilerTool(vcConfiguration);
			return GetAdditionalIncludeDirectories(compilerTool, platform);
		}
		private string[] GetAdditionalIncludeDirectories(VCCLCompilerTool compilerTool, VCPlatform platform) {
			if(compilerTool == null || platform == null)
				return null;
			string includeDirs = compilerTool.AdditionalIncludeDirectories;
			if(includeDirs == null || includeDirs.Length == 0)
				return null;
			// The platform evaluator is used here, so file-specific macros are not applied to
			// project-level include directories.
			string[] dirs = GetIncludeDirectories(new VSPlatformMacrosEvaluator10(platform), includeDirs);
			if(dirs != null) {
				for(int i = 0; i < dirs.Length; i++){
					// Quotes are trimmed only at the ends, so "\"C:\\My Dir\"" becomes C:\My Dir.
					dirs[i] = dirs[i].Trim(new char[]{'\"'});
				}
			}
			return dirs;
		}
		private string[] GetIncludeDirectories(VCConfiguration vcConfiguration) {
			if(vcConfiguration == null)
				return null;
			VCPlatform platform = vcConfiguration.Platform as VCPlatform;
			if(platform == null)
				return null;
			return GetIncludeDirectories(platform);
		}
		private string[] GetIncludeDirectories() {
			VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			return GetIncludeDirectories(vcConfiguration);
		}
		/// <summary>
		/// Unlike the project-level path, an empty definitions string here yields one empty entry,
		/// and missing settings give empty arrays rather than null.
		/// </summary>
		private VCFileInfo GetVCFileInfo(VCFile file, VCCLCompilerTool compilerTool, VCFileConfiguration fileConfiguration) {
			if(file == null)
				return null;
			string fileName = file.FullPath;
			string[] definitions = new string[0];
			string[] includeDirs = new string[0];
			if(compilerTool != null) {
				string defs = compilerTool.PreprocessorDefinitions;
				string includes = compilerTool.AdditionalIncludeDirectories;
				if(defs != null)
					definitions = defs.Split(Separator);
				if(includes != null)
					includeDirs = GetIncludeDirectories(new VSFileMacrosEvaluator80(fileConfiguration), includes);
			}
			VCFileInfo fileInfo = new VCFileInfo(fileName, definitions, includeDirs);
			return fileInfo;
		}
		private IVCCollection GetFiles(VCProject project) {
			if(project == null)
				return null;
			// The property is looked up by reflection under both "files" and "Files"; if neither
			// exists, property is null and GetValue throws.
			Type type = typeof(VCProject);
			System.Reflection.PropertyInfo property = type.GetProperty("files");
			if(property == null) 
				property = type.GetProperty("Files");
			return (IVCCollection)property.GetValue(project, null); 
		}
		private VCFileInfo[] GetFiles(Project project, VCConfiguration vcConfiguration) {
			VCProject vcProject = project.Object as VCProject;
			IVCCollection vcCollection = GetFiles(vcProject);
			if(vcCollection == null || vcConfiguration == null)
				return null;
			ArrayList arrayList = new ArrayList();
			foreach(VCFile vcFile in vcCollection) {
				IVCCollection fileConfigurations = vcFile.FileConfigurations as IVCCollection;
				if(fileConfigurations != null) {
					VCFileConfiguration vcFileConfiguration = GetFileConfiguration(fileConfigurations, vcConfiguration.Name);
					// One file lacking the active configuration makes the whole result null, not
					// just that file skipped.
					if(vcFileConfiguration == null)
						return null;
					try {
						// Files excluded from build are left out, and a file whose flag cannot be
						// read is also skipped after logging.
						if(vcFileConfiguration.ExcludedFromBuild)
							continue;
					} catch(System.Exception ex) {
						DevExpress.CodeRush.Diagnostics.Core.Log.SendException("Exception was thrown while trying to access fileConfiguration.ExcludedFromBuild", ex);
						continue;
					}
					VCCLCompilerTool compilerTool = null;
					try {
						// A failure reading Tool is logged and the file is still reported, with
						// empty definitions and include directories.
						compilerTool = vcFileConfiguration.Tool as VCCLCompilerTool;
					} catch(System.Exception ex) {
						DevExpress.CodeRush.Diagnostics.Core.Log.SendException("Exception was thrown while trying to access VCFileConfiguration.Tool", ex);
					}
					VCFileInfo fileInfo = GetVCFileInfo(vcFile, compilerTool, vcFileConfiguration);
					if(fileInfo != null) 
						arrayList.Add(fileInfo);
				}
			}
			return (VCFileInfo[])arrayList.ToArray(typeof(VCFileInfo));
		}
		private VCFileInfo[] GetFiles() {
			VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			return GetFiles(Project, vcConfiguration);
		}
		private object GetVCTool(VCConfiguration configuration, Type toolType) {
			if(configuration == null)
				return null;
			foreach(object tool in (IVCCollection)configuration.Tools)
				if(toolType.IsInstanceOfType(tool))
					return tool;
			return null;
		}
		private VCLinkerTool GetVCLinkerTool(VCConfiguration configuration) {
			return GetVCTool(configuration, typeof(VCLinkerTool)) as VCLinkerTool;
		}
		/// <summary>
		/// The result maps macro name to value; every macro added here has a null value, meaning
		/// defined without a value.
		/// </summary>
		private Hashtable GetPredefinedMacros() {
			Hashtable predefinedMacros = new Hashtable();
			VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			// _WIN32 is always present, whatever the target machine.
			AddDefinitionToHashtable(predefinedMacros, "_WIN32", null);
			LoadMacrosFromCompiler(predefinedMacros, GetVCCLCompilerTool(vcConfiguration));
			LoadMacrosFromLinker(predefinedMacros, GetVCLinkerTool(vcConfiguration));
			return predefinedMacros;
		}
		private void LoadMacrosFromCompiler(Hashtable predefinedMacros, VCCLCompilerTool compiler) {
			if(predefinedMacros == null || compiler == null)
				return;
			GetCompileLanguage(predefinedMacros, compiler);
		}
		private void GetCompileLanguage(Hashtable table, VCCLCompilerTool compiler) {
			if(table == null || compiler == null)
				return;
			CompileAsOptions option = compiler.CompileAs;
			// Any setting other than compile-as-C, including the default, counts as C++.
			if(option != CompileAsOptions.compileAsC)//C++ / default
				AddDefinitionToHashtable(table, "__cplusplus", null);
		}
		private void AddDefinitionToHashtable(Hashtable table, string name, string value) {
			if(table == null || name == null)
				return;
			// A later definition of the same name replaces an earlier one instead of throwing as
			// Hashtable.Add would.
			if(table.Contains(name))
				table[name] = value;
			else
				table.Add(name, value);                
		}
		private void LoadMacrosFromLinker(Hashtable predefinedMacros, VCLinkerTool linker) {
			if(predefinedMacros == null || linker == null)
				return;
			GetTargetPlatform(predefinedMacros, linker);
		}
		private void GetTargetPlatform(Hashtable table, VCLinkerTool linker) {
			if(table == null || linker == null)
				return;
			machineTypeOption option = linker.TargetMachine;
			switch(option) {
				// An unset target machine is treated as x86; other machine types add no
				// architecture macro.
				case machineTypeOption.machineNotSet: //not set
				case machineTypeOption.machineX86: //X86
					AddDefinitionToHashtable(table, "_M_IX86", null);
					break;
				case machineTypeOption.machineIA64: //IA64
					AddDefinitionToHashtable(table, "_M_IA64", null);
					break;
				case machineTypeOption.machineAMD64: //AMD64
					AddDefinitionToHashtable(table, "_M_X64", null);
					break;
			}
		}
		private string GetOutputFilePath() {
			VCConfiguration configuration = GetVCConfiguration(Project);
			// Returns an empty string rather than null when there is no configuration or linker.
			if(configuration == null) 
				return string.Empty;
			VCLinkerTool linkerTool = GetVCLinkerTool(configuration);
			if(linkerTool == null)
				return string.Empty;
			string path = linkerTool.OutputFile;
			VSMacrosEvaluator evaluator = new VSConfigurationMacrosEvaluator80(configuration);
			return ExpandMacros(evaluator, path);
		}
		private bool GetCompileAsNativeFlag() {
			return GetSupportType() == CLRSupportType.NoCLR;
		}
		private bool GetCompileAsOldSyntax() {
			return GetSupportType() == CLRSupportType.OldSyntaxCLR;
		}
		private CLRSupportType GetSupportType() {
			VCCLCompilerTool tool = GetVCCLCompilerTool();
			if(tool == null) 
				return CLRSupportType.Unknown;
			// managedAssembly (plain /clr) maps to Unknown, the same as an unrecognised value, so
			// CompileAsNative and CompileAsOldSyntax are both false for it.
			switch(tool.CompileAsManaged) {
				case compileAsManagedOptions.managedNotSet: //Native
					return CLRSupportType.NoCLR;
				case compileAsManagedOptions.managedAssembly:
					return CLRSupportType.Unknown;
				case compileAsManagedOptions.managedAssemblyOldSyntax: //Old syntax
					return CLRSupportType.OldSyntaxCLR;
				case compileAsManagedOptions.managedAssemblyPure: //Pure managed
					return CLRSupportType.PureCLR;
				case compileAsManagedOptions.managedAssemblySafe: //Safe managed
					return CLRSupportType.SafeCLR;
				default: //no option
					return CLRSupportType.Unknown;
			}
		}
		#region Properties
		/// <summary>
		/// Gets the preprocessor definitions defined in the project.
		/// </summary>
		/// <value>An array of preprocessor definitions.</value>
		public override string[] PreprocessorDefinitions {
			// Every property below is recomputed from the active configuration on each read;
			// nothing is cached.
			get { return GetPreprocessorDefinitions(); }
		}
		/// <summary>
		/// Gets the additional directories that are included in the project.
		/// </summary>
		/// <value>An array of additional directories.</value>
		public override string[] AdditionalIncludeDirectories {
			get { return GetAdditionalIncludeDirectories(); }
		}
		/// <summary>
		/// Gets the directories on the include path that is specified for the project.
		/// </summary>
		/// <value>An array of directories.</value>
		public override string[] IncludeDirectories {
			get { return GetIncludeDirectories(); }
		}
		/// <summary>
		/// Gets the information about all files (excluding files that are explicitly excluded from build) is the project
		/// </summary>
		/// <value>An array of files</value>
		/// <remarks>If file is excluded from build we are not interested in handling it.</remarks>
		public override VCFileInfo[] Files {
			get { return GetFiles(); }
		}
		/// <summary>
		/// Gets the predefined macros of the project.
		/// </summary>
		/// <value>The predefined macros of the project.</value>
		/// <remarks>An application should replace any implementation specific macros with the corresponding entry in the predefined macro's list. ex: _MSC_VER should be replaced with a constant Int, 1300 (or later).</remarks>
		public override Hashtable PredefinedMacros {
			get { return GetPredefinedMacros(); }
		}
		/// <summary>
		/// Gets the path of the output file.
		/// </summary>
		/// <value>The path of the output file.</value>
		public override string OutputFilePath {
			get { return GetOutputFilePath(); }
		}
		/// <summary>
		/// Indicates whether the application is compiled as native.
		/// </summary>
		/// <value>true if the application is compiled as native; otherwise, false.</value>
		public override bool CompileAsNative {
			get { return GetCompileAsNativeFlag(); }
		}
		/// <summary>
		/// Indicates whether the application is compiled as an old syntax.
		/// </summary>
		/// <value>true if the application is compiled as an old syntax; otherwise, false.</value>
		public override bool CompileAsOldSyntax {
			get { return GetCompileAsOldSyntax(); }
		}
		/// <summary>
		/// Gets a value indicating the applications support for the Common Language Runtime.
		/// </summary>
		/// <value>One of the <see cref="DevExpress.CodeRush.VSCore.CLRSupportType"/> values.</value>
		public override DevExpress.CodeRush.VSCore.CLRSupportType CLRSupport {
			get { return GetSupportType(); }
		}
		#endregion
	}
	/// <summary>
	/// A class that provides operations with solutions and projects of VC++ 2010.
	/// </summary>
	public class VCProjectManager10 : VCProjectManager {
		VCProjectEventsTracker _Events;
		/// <summary>
		/// Creates an instance of the VC++ 2010 Project Info for the specified project.
		/// </summary>
		/// <param name="project">The project to create the info for.</param>
		/// <returns>An instance of the VCProjectInfoBase (actually, the VCProjectInfo10 type) class.</returns>
		public override VCProjectInfo CreateProjectInfo(Project project) {
			return new VCProjectInfo10(project);
		}
		/// <summary>
		/// Indicates whether the specified project is a VC++ project or not.
		/// </summary>
		/// <param name="project">The project to validate.</param>
		/// <returns>true, if the project is a VC++ project; otherwise, false.</returns>
		public override bool IsVCProject(Project project) {
			return project.Object is VCProject;
		}
		/// <summary>
		/// Hooks up to the events raised by the VC++ Project Engine.
		/// </summary>
		/// <param name="listener">A listener to subscribe by the events.</param>
		public override void HookEvents(IVCProjectEngineEventsListener listener) {
			// Hooking again while already hooked is ignored, so the first listener stays
			// subscribed.
			if(_Events != null)
				return;
			_Events = new VCProjectEventsTracker(DTE);
			_Events.Start(listener);
		}
		/// <summary>
		/// Unhooks events raised by the VC++ Project Engine.
		/// </summary>
		public override void UnhookEvents() {
			if(_Events == null)
				return;
			_Events.Stop();
			// Clearing the tracker allows a later HookEvents call to subscribe again.
			_Events = null;
		}
	}
	/// <summary>
	/// A class that provides macro expanding operations for the VC++ 2010 Platform.
	/// </summary>
	public class VSPlatformMacrosEvaluator10 : VSMacrosEvaluator {
		VCPlatform _Platform;
		/// <summary>
		/// Initializes a new instance of the VSPlatformMacrosEvaluator10 class with the specified platform.
		/// </summary>
		/// <param name="platform">The VC++ 2010 platform.</param>
		public VSPlatformMacrosEvaluator10(VCPlatform platform) {
			_Platform = platform;
		}
		/// <summary>
		/// Returns the result of the platform specific macro expanding process.
		/// </summary>
		/// <param name="s">A string to process.</param>
		/// <returns>The result of the expanding process.</returns>
		public override string Evaluate(string s) {
			return _Platform.Evaluate(s);
		}
	}
}
