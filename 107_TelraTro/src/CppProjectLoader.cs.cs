/*
 * Builds the parser's model of a Visual C++ project from the IDE. The base loader creates the
 * element through CreateProject, then LoadProject fetches VC project info and fills the element's
 * compile unit manager. The filling runs in a fixed order: the version macro from the IDE version,
 * project-wide definitions, system include paths, one compile unit per project file with its own
 * settings, predefined macros, and finally CLR support. The same info also yields the absolute
 * output file path.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.VCProjectInfo;
using EnvDTE;
using Project = EnvDTE.Project;
using TelraTro.CppCompileUnit;

namespace TelraTro {
    public class CppProjectLoader : ProjectLoaderBase {
        private const string _MSC_VER = "_MSC_VER";
        // VS versions
        private const string VS2002 = "7.00";
        private const string VS2003 = "7.10";
        private const string VS2005 = "8.0";

        // MSC_VER defines
        private const string MSCVERVS2002 = "1300";
        /// <summary>
        /// VS2003 is given its own value, distinct from VS2002.
        /// </summary>
        private const string MSCVERVS2003 = "1310";
        private const string MSCVERVS2005 = "1400";

        /// <summary>
        /// Matches the IDE version string exactly. For example "8.0" yields "1400", while any
        /// unlisted string such as "9.0" yields null, and then no version macro is defined.
        /// </summary>
        private string GetMscVer(string vsVersion) {
            switch (vsVersion) {
                case VS2002:
                    return MSCVERVS2002;
                case VS2003:
                    return MSCVERVS2003;
                case VS2005:
                    return MSCVERVS2005;
                default:
                    return null;
            }
        }
        private string GetMscVer(VCProjectInfo projectInfo) {
            Project project = projectInfo.Project;
            string vsVersion = project.DTE.Version;
            return GetMscVer(vsVersion);
        }
        private void LoadDefaultCompilerSymbols(CppProjectElement projectElement, VCProjectInfo projectInfo) {
            if (projectInfo == null)
                return;
            string mscVer = GetMscVer(projectInfo);
            if (mscVer != null) {
                // The macro is registered on the compile unit manager rather than on a single
                // unit, as a DefineConst built from the version number.
                DefineConst _Define = new DefineConst(mscVer);
                projectElement.CompileUnitManager.Define(_MSC_VER, _Define);
            }
        }
        private void LoadCompileOptions(CppProjectElement projectElement, VCProjectInfo projectInfo) {
            if (projectInfo == null)
                return;
            projectElement.SetCLRSupport((DevExpress.CodeRush.StructuralParser.CLRSupportType)projectInfo.CLRSupport);

        }
        /// <summary>
        /// The project-wide steps run before the per-file compile units are added. A null info
        /// skips everything, leaving the element with only what the base loader set.
        /// </summary>
        private void LoadCompileUnitManager(CppProjectElement projectElement, VCProjectInfo projectInfo) {
            if (projectInfo == null)
                return;
            LoadDefaultCompilerSymbols(projectElement, projectInfo);
            LoadPreprocessorDefinitions(projectElement, projectInfo);
            LoadIncludeDirectories(projectElement, projectInfo);
            LoadCompileUnits(projectElement, projectInfo);
            LoadPredefinedMacros(projectElement, projectInfo);
            LoadCompileOptions(projectElement, projectInfo);
        }
        private void LoadPredefinedMacros(CppProjectElement projectElement, VCProjectInfo projectInfo) {
            Hashtable macros = projectInfo.PredefinedMacros;
            if (macros == null)
                return;
            // Each entry is defined on the element by name and text; a key or value that is not a
            // string reaches Define as null through the as casts.
            IDictionaryEnumerator en = macros.GetEnumerator();
            en.Reset();
            while (en.MoveNext()) {
                string macroName = en.Key as string;
                string macroText = en.Value as string;
                projectElement.Define(macroName, macroText);
            }
        }
        private void LoadPreprocessorDefinitions(CppProjectElement projectElement, VCProjectInfo projectInfo) {
            string[] definitions = projectInfo.PreprocessorDefinitions;
            if (definitions == null)
                return;
            projectElement.Define(definitions);
        }
        private void LoadIncludeDirectories(CppProjectElement projectElement, VCProjectInfo projectInfo) {
            string[] directories = projectInfo.IncludeDirectories;
            if (directories == null)
                return;
            // The project's include directories become system include paths for the whole element;
            // per-file and additional directories are attached to each unit in
            // LoadCompileUnitIncludeDirectories.
            projectElement.SetSystemIncludePaths(directories);
        }
        private void LoadCompileUnits(CppProjectElement projectElement, VCProjectInfo projectInfo) {
            VCFileInfo[] files = projectInfo.Files;
            if (files == null)
                return;
            foreach (VCFileInfo file in files) {
                CompileUnitManager manager = projectElement.CompileUnitManager;
                // Each file's full path becomes a compile unit, which then receives its local
                // definitions and merged include list.
                CompileUnit unit = manager.Add(file.FullPath);
                LoadCompileUnitPreprocessorDefinitions(unit, file);
                LoadCompileUnitIncludeDirectories(unit, file, projectInfo.AdditionalIncludeDirectories);
            }
        }
        private void LoadCompileUnitPreprocessorDefinitions(CompileUnit unit, VCFileInfo file) {
            string[] definitions = file.PreprocessorDefinitions;
            if (definitions == null)
                return;
            for (int i = 0, len = definitions.Length; i < len; i++) {
                // Each string is defined locally as given, with an empty source range and empty
                // text, since it comes from project settings rather than from source code.
                unit.DefineLocal(definitions[i], SourceRange.Empty, string.Empty);
            }
        }
        /// <summary>
        /// File directories come first, then the project's additional ones, so file {"inc"} with
        /// project {"lib","ext"} gives inc, lib, ext. If both are null or empty, the unit's
        /// existing AdditionalIncludeDirectories is left unchanged.
        /// </summary>
        private void LoadCompileUnitIncludeDirectories(CompileUnit unit, VCFileInfo file, string[] projectDirectories) {
            string[] directories = file.AdditionalIncludeDirectories;
            StringCollection includeDirectories = new StringCollection();
            if (directories != null) {
                includeDirectories.AddRange(directories);
            }
            if (projectDirectories != null) {
                includeDirectories.AddRange(projectDirectories);
            }
            if (includeDirectories.Count > 0)
                unit.AdditionalIncludeDirectories = includeDirectories;
        }
        private VCProjectInfo CreateVCProjectInfo(Project project) {
            return Manager.VCProject.CreateProjectInfo(project);
        }
        protected override ProjectElement CreateProject(string name) {
            return new CppProjectElement(name);
        }
        protected override void LoadAssemblyReferencies(ProjectElement projectElement, Project project) {
            base.LoadAssemblyReferencies(projectElement, project);
        }
        /// <summary>
        /// This override is empty, so no namespace imports are recorded for these projects.
        /// </summary>
        protected override void LoadNamespaceImports(ProjectElement projectElement, Project project) {
        }
        public override ProjectElement LoadProject(Project project) {
            CppProjectElement projectElement = base.LoadProject(project) as CppProjectElement;
            // If the base result is not a C++ element, null is returned and no VC info is loaded.
            if (projectElement == null)
                return null;
            VCProjectInfo projectInfo = CreateVCProjectInfo(project);
            LoadCompileUnitManager(projectElement, projectInfo);
            return projectElement;
        }
        /// <summary>
        /// Resolves the configured output path against the project file's folder. Project
        /// C:\p\a.vcproj with output Debug\a.exe gives C:\p\Debug\a.exe, while Path.Combine keeps
        /// an absolute output path as it is. Without project info the result is an empty string.
        /// </summary>
        public override string GetProjectOutputFilePath(Project project) {
            VCProjectInfo projectInfo = CreateVCProjectInfo(project);
            if (projectInfo == null)
                return string.Empty;
            string dir = Path.GetDirectoryName(project.FileName);
            string filePath = projectInfo.OutputFilePath;
            string combined = Path.Combine(dir, filePath);
            return Path.GetFullPath(combined);
        }
    }
}
