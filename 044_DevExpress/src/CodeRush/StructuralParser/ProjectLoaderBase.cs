/*
 * Builds a ProjectElement from a Visual Studio automation Project. LoadProject creates the element
 * and copies its language, kind, target framework, type GUIDs, NoStdLib flag and full name. Except
 * for shared projects, it then loads disk files, root namespace, assembly name, references,
 * namespace imports, defines and generated folders in a fixed order. Most readers pull values from
 * EnvDTE property collections and log exceptions instead of rethrowing them, so one bad property
 * does not stop the load. Virtual members let subclasses supply element creation, current defines
 * and value comparison. ReloadDefines compares stored and current defines and returns the files
 * that call any added or removed one.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Parser;
using EnvDTE;
using VSLangProj;
using System.Collections.Specialized;
using System.IO;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser {
    public class ProjectLoaderBase {
        /// <summary>
        /// Returned by the overridable Separator property; nothing in this class splits on these
        /// characters itself.
        /// </summary>
        private char[] _Separator = new char[] { ';', ',' };
        public ProjectLoaderBase() {
        }
        private void LogProperties(EnvDTE.Properties properties) {
            EnvDTEUtils.LogProperties(properties);
        }
        /// <summary>
        /// Returns the project's automation object as a VSProject, or null when the project is
        /// null, the object is of another type, or reading it throws (the exception is logged).
        /// </summary>
        private VSProject GetVSLangProject(Project project) {
            if(project == null)
                return null;

            VSProject result = null;
            try {
                if(!(project.Object is VSProject))
                    return null;

                result = (VSProject)project.Object;
            } catch(Exception e) {
                Log.SendException(e);
            }
            return result;
        }
        /// <summary>
        /// Only Visual Basic projects get a value. The option is first reset to Off, and any
        /// setting other than prjOptionStrictOn, including a missing property, leaves it Off.
        /// </summary>
        private void LoadStrictOptionForVB(Project project, ProjectElement projectElement) {
            if(project == null || projectElement == null)
                return;
            if(string.IsNullOrEmpty(projectElement.Language))
                return;
            if(string.Compare(projectElement.Language, "Basic", false) != 0)
                return;
            projectElement.OptionStrict = OptionStrict.Off;

            EnvDTE.Property optionStrict = EnvDTEUtils.GetProperty(project.Properties, "OptionStrict");
            if(optionStrict == null)
                return;
            prjOptionStrict optionStrictValue = (prjOptionStrict)optionStrict.Value;
            switch(optionStrictValue) {
                case prjOptionStrict.prjOptionStrictOff:
                    projectElement.OptionStrict = OptionStrict.Off;
                    break;
                case prjOptionStrict.prjOptionStrictOn:
                    projectElement.OptionStrict = OptionStrict.On;
                    break;
                default:
                    projectElement.OptionStrict = OptionStrict.Off;
                    break;
            }
        }
        private void LoadInferOptionForVB(Project project, ProjectElement projectElement) {
        }
        private void LoadTargetFramework(Project project, ProjectElement projectElement) {
            // Reset first so that a null project, a missing property or a thrown exception all
            // leave None rather than a stale value.
            projectElement.TargetFramework = FrameworkVersion.None;
            if(project == null)
                return;
            try {
                EnvDTE.Properties properties = project.Properties;
                if(properties == null)
                    return;
                EnvDTE.Property framework = null;
                // If reading TargetFramework throws, TargetFrameworkVersion is tried instead; an
                // exception from that one reaches the outer catch and is logged.
                try{
                    framework = properties.Item("TargetFramework");
                }catch{
                    framework = properties.Item("TargetFrameworkVersion");
                }
                if(framework == null)
                    return;
                uint targetFrameworkValue = Convert.ToUInt32(framework.Value);
                // The IDE's number is the major version << 16, the third part << 8 and the second part
                // (4.5.1 is 0x40105). Codes that are not listed leave the framework as None.
                switch(targetFrameworkValue) {
                    case 131072:
                        projectElement.TargetFramework = FrameworkVersion.Framework2_0;
                        break;
                    case 196608:
                        projectElement.TargetFramework = FrameworkVersion.Framework3_0;
                        break;
                    case 196613:
                        projectElement.TargetFramework = FrameworkVersion.Framework3_5;
                        break;
                    case 262144:
                        projectElement.TargetFramework = FrameworkVersion.Framework4_0;
                        break;
                    case 262149:
                    case 262405:
                    case 262661:
                        projectElement.TargetFramework = FrameworkVersion.Framework4_5;
                        break;
                    case 262150:
                    case 262406:
                    case 262662:
                        projectElement.TargetFramework = FrameworkVersion.Framework4_6;
                        break;
                    case 262151:
                    case 262407:
                    case 262663:
                        projectElement.TargetFramework = FrameworkVersion.Framework4_7;
                        break;
                    case 262152:
                    case 262408:
                        projectElement.TargetFramework = FrameworkVersion.Framework4_8;
                        break;
                }
            } catch(Exception e) {
                string projectName = GetProjectNameForLog(project);
                Log.SendException(string.Format("Exception occurred when reading {0} property from '{1}' project.",
                    "TargetFramework",
                    projectName
                    )
                    , e);
            }

        }
        /// <summary>
        /// Only C# projects read NoStdLib, and it is read from the active configuration rather than
        /// from the project properties.
        /// </summary>
        private void LoadNotStdLib(Project project, ProjectElement projectElement) {
            if(project == null || projectElement == null)
                return;
            if(!projectElement.IsCSharp)
                return;

            try {
                EnvDTE.ConfigurationManager cm = project.ConfigurationManager;
                if(cm == null)
                    return;
                EnvDTE.Configuration conf = cm.ActiveConfiguration;
                if(conf == null)
                    return;
                EnvDTE.Properties properties = conf.Properties;
                if(properties == null)
                    return;
                EnvDTE.Property noStdLib = properties.Item("NoStdLib");
                // A missing property or a null value leaves NotImportStdLib as it was.
                if(noStdLib == null || noStdLib.Value == null)
                    return;
                projectElement.NotImportStdLib = Convert.ToBoolean(noStdLib.Value);
            } catch(Exception e) {
                string projectName = GetProjectNameForLog(project);
                Log.SendException(string.Format("Exception occurred when reading {0} property from '{1}' project.",
                    "NoStdLib",
                    projectName
                    )
                    , e);
            }
        }
        /// <summary>
        /// Name used in log messages, with a placeholder when the project or its name is null.
        /// </summary>
        private string GetProjectNameForLog(Project project) {
            if(project != null && project.Name != null)
                return project.Name;
            return "<UNKNOWN>";
        }
        /// <summary>
        /// Factory hook used by LoadProject; subclasses can return a derived element type.
        /// </summary>
        protected virtual ProjectElement CreateProject(string name) {
            return new ProjectElement(name);
        }
        /// <summary>
        /// A project that EnvDTEUtils reports as unmodeled is rejected, and LoadProject then
        /// returns null.
        /// </summary>
        protected virtual bool IsSupported(Project project) {
            return !EnvDTEUtils.IsUnmodeledProject(project);
        }
        /// <summary>
        /// Asks the language service for the loader that matches the referenced project and lets
        /// that loader compute the output path, so the path follows its rules rather than this
        /// loader's. A null project, no language service or no loader give an empty string.
        /// </summary>
        protected virtual string GetSourceProjectOutputFilePath(Project project) {
            if(project == null)
                return string.Empty;
            if(!ParserServices.HasLanguageService)
                return string.Empty;
            ILanguageService languageService = ParserServices.LanguageService;
            ProjectLoaderBase loader = languageService.GetProjectLoader(project);
            if(loader == null)
                return string.Empty;
            return loader.GetProjectOutputFilePath(project);
        }
        /// <summary>
        /// Points a project-to-project reference at the referenced project's built output. An empty
        /// result keeps the path the reference already had, and exceptions are logged.
        /// </summary>
        protected virtual void SetAssemblyReferencePath(AssemblyReference assemblyReference, Reference reference) {
            if(reference == null || assemblyReference == null)
                return;
            try {
                string path = GetSourceProjectOutputFilePath(reference.SourceProject);
                if(path != null && path.Length > 0)
                    assemblyReference.SetFilePath(path);

            } catch(Exception e) {
                Log.SendException("Couldn't set correct assembly reference path.", e);
            }
        }
        /// <summary>
        /// Empty for a null reference or for one whose path AssemblyReference.CanGetReferencePath
        /// rejects.
        /// </summary>
        private string GetVsReferencePath(Reference vsReference) {
            if(vsReference == null)
                return string.Empty;
            if(!AssemblyReference.CanGetReferencePath(vsReference))
                return string.Empty;
            return vsReference.Path;
        }
        /// <summary>
        /// Decides whether the core library must be added implicitly. It is never added when
        /// NoStdLib is set and always added when there are no references. Otherwise it is added
        /// only if no reference is named mscorlib, compared case-insensitively, so references
        /// System and MSCORLIB give false.
        /// </summary>
        private bool NeedLoadCoreAssembly(ProjectElement project, AssemblyReferenceCollection references) {
            if(project == null || project.NotImportStdLib)
                return false;
            if(references == null || references.Count == 0)
                return true;

            foreach(AssemblyReference reference in references) {
                if(reference != null && string.Compare(reference.Name, "mscorlib", true) == 0)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// When the reference path is a directory, every .dll and then every .winmd file under it,
        /// in all subfolders, is added straight to references, and the result is true. A file path,
        /// an empty path or any exception gives false, and nothing is logged.
        /// </summary>
        private bool TryLoadDllAndWinMdFilesFromPath(AssemblyReferenceCollection references, Reference vsReference) {
            if(vsReference == null)
                return false;
            try {
                string path = GetVsReferencePath(vsReference);
                // Directory.Exists is false for an empty path, so references without a readable
                // path fall through to CreateFromReference. If an exception occurs partway
                // through, files added before it stay in references.
                if(Directory.Exists(path)) {
                    string[] dllFiles = Directory.GetFiles(path, "*.dll", SearchOption.AllDirectories);
                    foreach(string dllFile in dllFiles) {
                        AssemblyReference dllReference = new AssemblyReference(dllFile);
                        references.Add(dllReference);
                    }
                    string[] winmdFiles = Directory.GetFiles(path, "*.winmd", SearchOption.AllDirectories);
                    foreach(string winmdFile in winmdFiles) {
                        AssemblyReference winmdReference = new AssemblyReference(winmdFile);
                        references.Add(winmdReference);
                    }
                    return true;
                }
            } catch { }
            return false;
        }
        /// <summary>
        /// Label for the profiling task; "Unknown" when the reference is null or reading it throws.
        /// </summary>
        private string GetReferenceInfo(Reference vsReference) {
            if(vsReference == null)
                return "Unknown";
            try {
                string name = vsReference.Name;
                string path = GetVsReferencePath(vsReference);
                return name + " located at " + path;
            } catch(Exception e) {
                Log.SendException(e);
            }
            return "Unknown";
        }

        /// <summary>
        /// Returns a reference for the caller to add. It returns null when the path was a directory
        /// whose files are already in references, or when CreateFromReference yields nothing. The
        /// outer profiling task ends in finally on every path.
        /// </summary>
        private AssemblyReference LoadVsReference(AssemblyReferenceCollection references, Reference vsReference) {
            string referenceInfo = GetReferenceInfo(vsReference);
            IProfilingTask profilingTask = StartProfiling("Loading reference: " + referenceInfo);
            try {
                IProfilingTask loadDllsTask = StartProfiling("Try load winmd");
                if(TryLoadDllAndWinMdFilesFromPath(references, vsReference)) {
                    EndProfiling(loadDllsTask);
                    return null;
                }
                EndProfiling(loadDllsTask);
                AssemblyReference assemblyReference = AssemblyReference.CreateFromReference(vsReference);
                if(assemblyReference == null)
                    return null;
                // Only project-to-project references have a source project, and only those have
                // their path replaced by that project's output file.
                if(vsReference.SourceProject != null)
                    SetAssemblyReferencePath(assemblyReference, vsReference);
                return assemblyReference;
            } finally {
                EndProfiling(profilingTask);
            }
        }
        /// <summary>
        /// References are gathered into a temporary collection before being copied to the element,
        /// so NeedLoadCoreAssembly sees the full set, including files expanded from directory
        /// references.
        /// </summary>
        protected virtual void LoadAssemblyReferencies(ProjectElement projectElement, Project project) {
            if(projectElement == null || project == null)
                return;
            VSProject vsProject = null;
            IProfilingTask profilingTask = StartProfiling("GetVSLangProject");
            try {
                vsProject = GetVSLangProject(project);
                // Without a VSProject or its References, a web project is flagged as a web site,
                // and the method returns before NeedLoadCoreAssembly is set.
                if(vsProject == null || vsProject.References == null) {
                    if(EnvDTEUtils.IsWebProject(project))
                        projectElement.IsWebSite = true;
                    return;
                }
            } finally {
                EndProfiling(profilingTask);
            }

            References references = null;
            profilingTask = StartProfiling("Getting VS References");
            try {
                references = vsProject.References;
            } finally {
                EndProfiling(profilingTask);
            }
            AssemblyReferenceCollection assemblyReferences = new AssemblyReferenceCollection();
            // Null entries are skipped. LoadVsReference may add several files itself and return
            // null, in which case nothing more is added here.
            foreach(Reference vsReference in references) {
                if(vsReference != null) {
                    AssemblyReference assemblyReference = LoadVsReference(assemblyReferences, vsReference);
                    if(assemblyReference != null)
                        assemblyReferences.Add(assemblyReference);
                }
            }
            // Set even when no reference was found; it is then true unless NoStdLib was read as
            // true.
            projectElement.NeedLoadCoreAssembly = NeedLoadCoreAssembly(projectElement, assemblyReferences);
            if(assemblyReferences == null || assemblyReferences.Count == 0)
                return;
            foreach(AssemblyReference reference in assemblyReferences)
                projectElement.AddReference(reference);
        }
        /// <summary>
        /// Project-level imports come from a 1-based collection, so the loop runs from 1 to Count
        /// and skips null or empty entries.
        /// </summary>
        protected virtual void LoadNamespaceImports(ProjectElement projectElement, Project project) {
            if(projectElement == null || project == null)
                return;
            if(!(project.Object is VSProject))
                return;
            try {
                VSProject prj = (VSProject)project.Object;
                if(prj == null)
                    return;
                VSLangProj.Imports imports = prj.Imports;
                if(imports == null)
                    return;
                for(int i = 1; i <= imports.Count; i++) {
                    string import = imports.Item(i);
                    if(import == null || import.Length == 0)
                        continue;
                    projectElement.AddImportedNamespace(import);
                }
            } catch(Exception e) {
                Log.SendException("Exception when loading project imported namespaces.", e);
            }
        }
        /// <summary>
        /// Only web applications take imports from configuration. They come from the source model
        /// service and are stored separately, through AddImportedConfigNamespace.
        /// </summary>
        protected virtual void LoadNamespaceImportsFromConfig(ProjectElement projectElement) {
            if(projectElement == null || !projectElement.IsWebApplication)
                return;
            ISourceModelService service = ParserServices.SourceModelService;
            if(service == null)
                return;
            StringCollection importedNamespaces = service.GetAspImportedNamespaces(projectElement);
            if(importedNamespaces == null)
                return;
            for(int i = 0; i < importedNamespaces.Count; i++) {
                projectElement.AddImportedConfigNamespace(importedNamespaces[i]);
            }
        }
        /// <summary>
        /// Scans the properties by 1-based index and takes the first one named RootNamespace or
        /// DefaultNamespace, ignoring an empty value. Elements that support a root namespace store
        /// it as such; the others store it as the default namespace.
        /// </summary>
        protected virtual void LoadRootNamespace(ProjectElement projectElement, Project project) {
            if(project == null)
                return;
            try{
                EnvDTE.Properties properties = project.Properties;
                if(properties == null)
                    return;
                string rootNamespace = null;
                for(int i = 1; i <= properties.Count; i++) {
                    EnvDTE.Property prp = properties.Item(i);
                    if(prp == null)
                        continue;
                    if(prp.Name == "RootNamespace" || prp.Name == "DefaultNamespace") {
                        rootNamespace = prp.Value as string;
                        break;
                    }
                }
                if(rootNamespace == null || rootNamespace.Length == 0)
                    return;
                if(projectElement.SupportsRootNamespace)
                    projectElement.SetRootNamespace(rootNamespace);
                else
                    projectElement.SetDefaultNamespace(rootNamespace);
            } catch(Exception e) {
                string projectName = project != null && project.Name != null ? project.Name : "<UNKNOWN>";
                Log.SendException(string.Format("Exception occurred when reading {0} property from '{1}' project.",
                    "RootNamespace",
                    projectName
                    )
                    , e);
            }

        }
        /// <summary>
        /// Stores the value of the first property named AssemblyName; a value that is not a string
        /// is passed on as null.
        /// </summary>
        protected virtual void LoadAssemblyName(ProjectElement projectElement, Project project) {
            if(project == null)
                return;
            try {
                EnvDTE.Properties properties = project.Properties;
                if(properties == null)
                    return;
                for(int i = 1; i <= properties.Count; i++) {
                    EnvDTE.Property prp = properties.Item(i);
                    if(prp == null)
                        continue;
                    if(prp.Name == "AssemblyName") {
                        projectElement.SetAssemblyName(prp.Value as string);
                        break;
                    }
                }
            } catch(Exception e) {
                string projectName = GetProjectNameForLog(project);
                Log.SendException(string.Format("Exception occurred when reading {0} property from '{1}' project.",
                    "AssemblyName",
                    projectName
                    )
                    , e);
            }
        }
        /// <summary>
        /// Stores the type GUID string only when SolutionUtils returns a non-empty one; exceptions
        /// are logged.
        /// </summary>
        protected virtual void SetProjectTypeGuids(ProjectElement projectElement, EnvDTE.Project project) {
            if(projectElement == null || project == null)
                return;
            try {
                string result = SolutionUtils.GetProjectTypeGuids(project);
                if(!string.IsNullOrEmpty(result))
                    projectElement.SetProjectTypeGuids(result);
            }catch(Exception e) {
                string projectName = GetProjectNameForLog(project);
                Log.SendException(string.Format("Exception occurred when reading project type guids from '{0}' project.",
                    projectName
                    )
                    , e);
            }
        }
        /// <summary>
        /// Adds as disk files the files found directly in the folder, relative to the project root.
        /// Subfolders are not searched, and a missing root or folder adds nothing.
        /// </summary>
        private void LoadGeneratedDiskFiles(ProjectElement projectElement, EnvDTE.Project project, string folder) {
            if(projectElement == null)
                return;
            try {
                string rootFolder = projectElement.GetProjectRoot();
                if(!Directory.Exists(rootFolder))
                    return;
                string generatedCodeFolder = System.IO.Path.Combine(rootFolder, folder);
                if(!Directory.Exists(generatedCodeFolder))
                    return;
                string[] files = Directory.GetFiles(generatedCodeFolder);
                if(files == null || files.Length == 0)
                    return;
                foreach(string fileName in files) {
                    projectElement.AddDiskFile(fileName);
                }
            } catch(Exception e) {
                string projectName = GetProjectNameForLog(project);
                Log.SendException(string.Format("Exception occurred when loading additional files from '{0}' project.",
                    projectName
                    )
                    , e);
            }
        }
        /// <summary>
        /// Tried for every project; when the folder does not exist, nothing is added.
        /// </summary>
        protected virtual void LoadSLGeneratedCodeDiskFiles(ProjectElement projectElement, EnvDTE.Project project) {
            LoadGeneratedDiskFiles(projectElement, project, "Generated_Code");
        }
        /// <summary>
        /// Only LightSwitch projects load this folder.
        /// </summary>
        protected virtual void LoadLightSwitchGeneratedDiskFiles(ProjectElement projectElement, EnvDTE.Project project) {
            if(!projectElement.IsLightSwitch)
                return;
            LoadGeneratedDiskFiles(projectElement, project, "GeneratedArtifacts");
        }
        protected virtual void LoadAdditionalDiskFiles(ProjectElement projectElement, EnvDTE.Project project) {
            LoadSLGeneratedCodeDiskFiles(projectElement, project);
            LoadLightSwitchGeneratedDiskFiles(projectElement, project);
        }
        public virtual string GetLanguageId(Project project) {
            return EnvDTEUtils.GetLanguageId(project);
        }
        /// <summary>
        /// Returns null when there is no profiling service or parse profiling is off. EndProfiling
        /// ignores null, so each start and end pair then does nothing.
        /// </summary>
        private IProfilingTask StartProfiling(string message) {
            if(!ParserServices.HasProfilingService)
                return null;
            IProfilingService profilingService = ParserServices.ProfilingService;
            if(!profilingService.NeedProfileParsing)
                return null;
            return profilingService.StartTask(message);
        }
        private void EndProfiling(IProfilingTask task) {
            if(task == null || !ParserServices.HasProfilingService)
                return;
            IProfilingService profilingService = ParserServices.ProfilingService;
            profilingService.EndTask(task);
        }
        /// <summary>
        /// Exact, case-sensitive comparison of the kind with three fixed GUID strings; the same
        /// GUID written in different letter case does not match.
        /// </summary>
        public static bool IsSharedProject(string kind) {
            return kind == "{DE4D5D1B-507B-4F9F-82C6-8E6FF7AEAC75}" ||
                kind == "{D954291E-2A0B-460D-934E-DC6B0785DB48}" ||
                kind == "{7c2bbec1-c884-4e3d-9232-5f25f387bbde}";
        }
        public static bool IsSharedProject(EnvDTE.Project project) {
            if (project == null)
                return false;

            return IsSharedProject(project.Kind);
        }
        /// <summary>
        /// Returns null for a null or unsupported project. Shared projects return right after their
        /// basic properties, so they get no disk files, references, imports or defines. For other
        /// projects, ReadPreprocessorInfo runs before ReloadDefines, which is called with
        /// compareOnlyNames true so that only define names decide which files are invalidated.
        /// </summary>
        public virtual ProjectElement LoadProject(Project project) {
            if(project == null)
                return null;
            if(!IsSupported(project))
                return null;
            IProfilingTask task = null;
            task = StartProfiling(string.Format("Creating project {0}", project.Name));
            ProjectElement projectElement = CreateProject(project.Name);
            EndProfiling(task);
            string languageId = GetLanguageId(project);
            projectElement.SetLanguage(languageId);
            projectElement.SetKind(project.Kind);
            LoadTargetFramework(project, projectElement);
            SetProjectTypeGuids(projectElement, project);
            // Must run before LoadAssemblyReferencies, because NeedLoadCoreAssembly checks the
            // NotImportStdLib flag set here.
            LoadNotStdLib(project, projectElement);
            projectElement.SetFullName(project.FullName);
            if (ProjectLoaderBase.IsSharedProject(project))
                return projectElement;

            task = StartProfiling("Loading disk files");
            projectElement.LoadDiskFiles(project);
            EndProfiling(task);
            task = StartProfiling("Loading root namespace");
            LoadRootNamespace(projectElement, project);
            EndProfiling(task);
            LoadAssemblyName(projectElement, project);
            task = StartProfiling("Loading assemblies");
            LoadAssemblyReferencies(projectElement, project);
            EndProfiling(task);
            task = StartProfiling("Loading namespace imports");
            LoadNamespaceImports(projectElement, project);
            EndProfiling(task);
            task = StartProfiling("Loading namespace imports from config");
            LoadNamespaceImportsFromConfig(projectElement);
            EndProfiling(task);
            task = StartProfiling("Reading preprocessor info");
            projectElement.ReadPreprocessorInfo();
            ReloadDefines(projectElement, project, true);
            EndProfiling(task);
            task = StartProfiling("Loading additional disk files");
            LoadAdditionalDiskFiles(projectElement, project);
            EndProfiling(task);
            return projectElement;
        }
        /// <summary>
        /// Joins the active configuration's OutputPath to the folder of the project file, then
        /// appends OutputFileName, or AssemblyName plus ".dll" when OutputFileName is missing. For
        /// example, OutputPath bin\Debug\ with AssemblyName App gives bin\Debug\App.dll beside the
        /// project file. Any missing step returns an empty string, and exceptions are logged.
        /// </summary>
        public virtual string GetProjectOutputFilePath(Project project) {

            if(project == null)
                return string.Empty;
            try {
                Project prj = project;
                EnvDTE.ConfigurationManager configManager = prj.ConfigurationManager;
                if(configManager == null)
                    return string.Empty;
                EnvDTE.Configuration activeConfiguration = configManager.ActiveConfiguration;
                if(activeConfiguration == null)
                    return string.Empty;
                EnvDTE.Properties properties = activeConfiguration.Properties;
                if(properties == null)
                    return string.Empty;
                EnvDTE.Property outputPath = properties.Item("OutputPath");
                if(outputPath == null)
                    return string.Empty;
                string folderPath = (string)outputPath.Value;
                string projectRoot = System.IO.Path.GetDirectoryName(prj.FileName);
                folderPath = System.IO.Path.Combine(projectRoot, folderPath);

                properties = prj.Properties;
                if(properties == null)
                    return string.Empty;
                EnvDTE.Property outputFileName = properties.Item("OutputFileName");
                if(outputFileName != null) {
                    return System.IO.Path.Combine(folderPath, (string)outputFileName.Value);
                }
                //Silverlight projects do not have an OutputFileName property, default to AssemblyName.dll
                outputFileName = properties.Item("AssemblyName");
                if(outputFileName == null)
                    return string.Empty;
                string outputFile = (string)outputFileName.Value;
                string ext = System.IO.Path.GetExtension(outputFile);
                // The extension is always appended, so an AssemblyName of App becomes App.dll.
                outputFile +=".dll";                    

                if(folderPath == null || outputFile == null)
                    return string.Empty;
                folderPath = System.IO.Path.Combine(folderPath, outputFile);
                return folderPath;
            } catch(Exception e) {
                Log.SendException("Couldn't set correct assembly reference path.", e);
            }
            return string.Empty;
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public virtual void ReloadOptions(ProjectElement project, Project prj) {
        }

        /// <summary>
        /// This overload compares values as well as names, through IsEqualsValues.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public virtual string[] ReloadDefines(ProjectElement project, Project prj) {
            return ReloadDefines(project, prj, false);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[] ReloadDefines(ProjectElement project, Project prj, bool compareOnlyNames) {
            if(project == null)
                return null;
            Dictionary<string, object> prevDefines = project.ValueDefines;
            Dictionary<string, object> currentDefines = ReadDefines(prj);
            bool neededInvalidate = false;
            string[] inavlidFileNames = GetFileNamesForInvalidate(compareOnlyNames, project, prevDefines, currentDefines, out neededInvalidate);
            if(!neededInvalidate)
                return inavlidFileNames;//if return null, then the files do not need to invalidate
            project.ResetDefines();
            project.SetDefines(currentDefines);
            return inavlidFileNames;
        }
        /// <summary>
        /// The base returns null, which makes every stored define count as removed; subclasses
        /// supply the project's current defines.
        /// </summary>
        protected virtual Dictionary<string, object> ReadDefines(Project project) {
            return null;
        }
        /// <summary>
        /// Active configuration, or null when there is no configuration manager or reading it
        /// throws.
        /// </summary>
        protected EnvDTE.Configuration GetConfiguration(Project project) {
            if(project == null)
                return null;
            try {
                ConfigurationManager cm = project.ConfigurationManager;
                if(cm == null)
                    return null;
                return cm.ActiveConfiguration;
            } catch {
                return null;
            }
        }
        /// <summary>
        /// Sets hasNewMacros to true when any define was added or removed, even if no file calls
        /// it, and returns the affected files; otherwise it returns null.
        /// </summary>
        private string[] GetFileNamesForInvalidate(bool compareOnlyNames, ProjectElement projectElement, Dictionary<string, object> prevDefines, Dictionary<string, object> currentDefines, out bool hasNewMacros) {
            hasNewMacros = false;
            List<string> newDefinesNames = GetNewDefines(compareOnlyNames, prevDefines, currentDefines);
            List<string> unnecessaryOldDefinesNames = GetOldUnnecessaryDefines(compareOnlyNames, prevDefines, currentDefines);
            List<string> macrosForInvalidateFiles = MergeCollections(newDefinesNames, unnecessaryOldDefinesNames);
            if(macrosForInvalidateFiles == null || macrosForInvalidateFiles.Count == 0)
                return null;

            hasNewMacros = true;
            string[] inavlidFileNames = GetFileNamesForInvalidate(projectElement, macrosForInvalidateFiles);
            return inavlidFileNames;
        }
        /// <summary>
        /// Collects the files that call each define and keeps only the first occurrence of each
        /// path, so the result has no duplicates.
        /// </summary>
        private string[] GetFileNamesForInvalidate(ProjectElement projectElement, List<string> definesNames) {
            if(projectElement == null || definesNames == null)
                return null;
            List<string> forInvalidateFiles = new List<string>();
            foreach(string definesName in definesNames) {
                List<string> files = projectElement.GetMacroCallFiles(definesName);
                if(files != null) {
                    foreach(string file in files) {
                        if(!forInvalidateFiles.Contains(file))
                            forInvalidateFiles.Add(file);
                    }
                }
            }
            return forInvalidateFiles.ToArray();
        }
        private List<string> GetNewDefines(bool compareOnlyNames, Dictionary<string, object> prevDefines, Dictionary<string, object> currentDefines) {
            return GetDeficientDefines(compareOnlyNames, prevDefines, currentDefines);
        }
        /// <summary>
        /// Returns the names in deficientColl that have no match in collForSeach. A null
        /// deficientColl gives null, and a null or empty collForSeach makes every name count as
        /// missing. It is called both ways round to find added and removed defines.
        /// </summary>
        private List<string> GetDeficientDefines(bool compareOnlyNames, Dictionary<string, object> collForSeach, Dictionary<string, object> deficientColl) {
            if(deficientColl == null)
                return null;
            List<string> result = new List<string>();
            foreach(string name in deficientColl.Keys) {
                object value = deficientColl[name];
                if(!HasDefine(collForSeach, name, value, compareOnlyNames))
                    if(!result.Contains(name))
                        result.Add(name);
            }
            return result;
        }
        private List<string> GetOldUnnecessaryDefines(bool compareOnlyNames, Dictionary<string, object> prevDefines, Dictionary<string, object> currentDefines) {
            return GetDeficientDefines(compareOnlyNames, currentDefines, prevDefines);
        }
        /// <summary>
        /// Names match case-insensitively; values are compared only when compareOnlyNames is false.
        /// </summary>
        private bool DefinesIsEquals(string prevName, object prevValue, string currentName, object currentValue, bool compareOnlyNames) {
            if(string.Compare(prevName, currentName, true) != 0)
                return false;
            if(compareOnlyNames)
                return true;

            if(IsEqualsValues(prevValue, currentValue))
                return true;
            return false;
        }
        /// <summary>
        /// The base treats any two values as equal, so only names matter unless a subclass
        /// overrides this.
        /// </summary>
        protected virtual bool IsEqualsValues(object prevValue, object currentValue) {
            return true;
        }
        /// <summary>
        /// Appends to firstColl the names it lacks and returns it, changing that list in place. A
        /// null or empty list returns the other one unchanged, so both being null gives null.
        /// </summary>
        private List<string> MergeCollections(List<string> firstColl, List<string> secondColl) {
            if(firstColl == null || firstColl.Count == 0)
                return secondColl;
            if(secondColl == null || secondColl.Count == 0)
                return firstColl;
            foreach(string name in secondColl) {
                if(!firstColl.Contains(name))
                    firstColl.Add(name);
            }
            return firstColl;
        }
        /// <summary>
        /// Walks every key instead of using the dictionary lookup, because names are matched
        /// case-insensitively while the dictionary's own keys are not.
        /// </summary>
        private bool HasDefine(Dictionary<string, object> defines, string name, object value, bool compareOnlyName) {
            if(defines == null || defines.Count == 0)
                return false;
            int count = defines.Count;
            foreach(string defName in defines.Keys) {
                object defValue = defines[defName];
                if(DefinesIsEquals(name, value, defName, defValue, compareOnlyName))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Trims each non-empty entry in place and returns the same array; null and empty entries
        /// stay as they are.
        /// </summary>
        protected static string[] TrimAll(string[] strs) {
            if(strs == null || strs.Length == 0)
                return strs;
            for(int i = 0, count = strs.Length; i < count; i++) {
                string str = strs[i];
                if(string.IsNullOrEmpty(str))
                    continue;
                strs[i] = str.Trim();
            }
            return strs;
        }
        protected virtual char[] Separator { get { return _Separator; } }
    }
}
