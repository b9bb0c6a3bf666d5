/*
 * Finds or creates a .resx resource file in the active project through the EnvDTE automation model
 * and the CodeRush solution services. GetResourceProjectItem is the entry point: it reuses an item
 * found by name or path, or else ExtractResourceTemplateFile picks a destination folder and
 * AddResourceFromTemplate adds the file. Creation writes the chosen path and the Added flags into
 * the caller's ResourceInfo, and undo units for the new files are then pushed. RunCustomTool
 * regenerates the designer code of a resource item. All state is read from the current active
 * project, so results change if the active project changes between calls.
 */
using System;
using EnvDTE;
using EnvDTE80;
using VSLangProj;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.IO;
using DevExpress.Refactor.Diagnostics;
using Project = EnvDTE.Project;
using VSProjectItem = VSLangProj.VSProjectItem;

namespace Refactor_Resources
{
    internal sealed class EnvDTEHelper
    {
        public const string STR_ResourceFileName = "Resources.resx";

        private const string STR_Designer = ".Designer";
        private const string STR_PropertiesFolder = "Properties";

        /// <summary>
        /// The private constructor blocks instantiation, since every member is static.
        /// </summary>
        private EnvDTEHelper() { }

        /// <summary>
        /// Tries three ways in turn: the item template, a lookup by name, and then writing an empty
        /// .resx by hand. It fills info.DesignerFileAdded and info.ResourceFilePath so later undo
        /// registration knows which files were created.
        /// </summary>
        private static ProjectItem AddResourceFromTemplate(Project project, ProjectItems destination, string itemPath, string projectName, ResourceInfo info)
        {
            string uniqueFileName = GetUniqueFileName(STR_ResourceFileName);
            ProjectItem resourceProjItem = destination.AddFromTemplate(itemPath, uniqueFileName);
            // AddFromTemplate can return null even when it added the file, so the item is searched
            // for by the unique name before the fallback is used.
            if (resourceProjItem == null)
                resourceProjItem = CodeRush.Solution.FindProjectItemByName(project, uniqueFileName);
            if (resourceProjItem == null)
            {
                // The hand-written file comes from ResXResourceWriter alone, so no designer file
                // exists for it.
                info.DesignerFileAdded = false;
                info.ResourceFilePath = GetNewResourceFilePath();
                System.Resources.ResXResourceWriter resXResourceWriter = new System.Resources.ResXResourceWriter(info.ResourceFilePath);
                // Generate writes the standard resx header and Close flushes it to disk, so the
                // file is valid before it is added to the project.
                resXResourceWriter.Generate();
                resXResourceWriter.Close();
                CodeRush.Solution.AddFileToProject(projectName, info.ResourceFilePath);
                return CodeRush.Solution.FindProjectItemByPath(project, info.ResourceFilePath);
            }

            // A template-created resource gets a designer code file, except in a web site, which
            // has no custom tools.
            info.DesignerFileAdded = !IsWebSite;
            info.ResourceFilePath = GetResourceProjectItemFilePath(resourceProjItem);
            return resourceProjItem;
        }

        /// <summary>
        /// Returns the buffer text for a path, or an empty string when the path is null or no
        /// buffer opens.
        /// </summary>
        private static string GetFileCode(string path)
        {
            if (path == null)
                return string.Empty;
            DevExpress.ZenmeRix.TextBuffers.ITextBuffer tb = CodeRush.TextBuffers.Open(path);
            if (tb != null)
                return tb.Text;
            else
                return string.Empty;
        }

        private static string GetGlobalResourcesFolderPath()
        {
            ProjectElement project = CodeRush.Source.ActiveProject;
            if (project == null)
                return string.Empty;

            string dirPath;
            // For a web site the project FilePath is used as the folder itself, while for other
            // projects it is a project file, so its directory is taken.
            if (IsWebSite)
                dirPath = project.FilePath;
            else
                dirPath = Path.GetDirectoryName(project.FilePath);

            return Path.Combine(dirPath, "App_GlobalResources");
        }

        /// <summary>
        /// The language name passed to GetProjectItemTemplate; any other language yields an empty
        /// string.
        /// </summary>
        private static string GetVSLanguage()
        {
            if (CodeRush.Language.IsCSharp)
                return "CSharp";
            if (CodeRush.Language.IsBasic)
                return "VisualBasic";
            if (CodeRush.Language.IsCPlusPlus)
                return "VisualC";

            return string.Empty;
        }

        /// <summary>
        /// Returns the base name if it is free, or else appends a counter before the extension. For
        /// example, if Resources.resx and Resources1.resx both exist, the candidates are
        /// Resources.resx, Resources1.resx and Resources2.resx, and Resources2.resx is returned.
        /// Returns an empty string when there is no active project.
        /// </summary>
        private static string GetUniqueFileName(string baseName)
        {
            ProjectElement project = CodeRush.Source.ActiveProject;
            if (project == null)
                return string.Empty;
            string fileName = baseName;
            // Get the project's directory
            string projDir = Path.GetDirectoryName(project.FilePath);
            // The Properties folder is checked on disk when it exists, because that is where the
            // new file will be placed.
            string projPropDir = Path.Combine(projDir, STR_PropertiesFolder);
            if (Directory.Exists(projPropDir))
                projDir = projPropDir;
            // Get the file extension
            string extension = Path.GetExtension(baseName);

            for (int counter = 1; counter < 1000; counter++)
            {
                bool duplicated = false;
                // Check if there is a file with the same name on the project's tree
                foreach (SourceFile file in project.AllFiles)
                {
                    // Only the file name is compared, so a file with the same name in any project
                    // folder counts as taken.
                    if (Path.GetFileName(file.Name) == fileName)
                    {
                        duplicated = true;
                        break;
                    }
                }
                // Check if there is a file with the same name on the disk
                if (duplicated == false && File.Exists(Path.Combine(projDir, fileName)))
                    duplicated = true;
                if (duplicated == false)
                    return fileName;
                // Generate other file name
                fileName = Path.GetFileNameWithoutExtension(baseName) + counter.ToString() + extension;
            }
            // Reached only after all 999 checks found a duplicate; the name built last is returned
            // without another check.
            return fileName;
        }

        public static string GetActiveProjectName()
        {
            ProjectElement activeProject = CodeRush.Source.ActiveProject;
            return activeProject == null ? string.Empty : activeProject.Name;
        }

        /// <summary>
        /// Chooses where the new resource goes: the Properties folder, then App_GlobalResources
        /// (created first for a web site that lacks it), then the project root. Returns null and
        /// logs if the solution or the EnvDTE project cannot be got.
        /// </summary>
        public static ProjectItem ExtractResourceTemplateFile(ResourceInfo info)
        {
            Solution2 elements = CodeRush.ApplicationObject.Solution as Solution2;
            if (elements == null)
            {
                Log.SendErrorWithStackTrace("CodeRush.ApplicationObject.Solution is null.");
                return null;
            }

            // Get Active Project name
            string projName = EnvDTEHelper.GetActiveProjectName();
            // Get Visual Studio Active Project
            Project project = CodeRush.Solution.FindEnvDTEProject(projName);
            if (project == null)
            {
                Log.SendErrorWithStackTrace("Active EnvDTE.Project is null.");
                return null;
            }

            // Get the Resource item template for the current language
            string itemPath = elements.GetProjectItemTemplate("Resource.zip", EnvDTEHelper.GetVSLanguage());

            ProjectItems resProjItems = null;
            // First, try to get the 'Properties' folder
            ProjectItem propProjItem = CodeRush.Solution.FindProjectItemByName(project, STR_PropertiesFolder);
            if (propProjItem != null)
                resProjItems = propProjItem.ProjectItems;
            else
            {
                // Second, check if it a web site
                if (IsWebSite)
                {
                    // If the web site doesn't have an App_GlobalResources, create one and add to the project
                    if (!HasWebResourcesFolder())
                    {
                        // An empty path means no active project, in which case no folder is
                        // created.
                        string globalResourcesFolder = EnvDTEHelper.GetGlobalResourcesFolderPath();
                        if (!string.IsNullOrEmpty(globalResourcesFolder))
                        {
                            Directory.CreateDirectory(globalResourcesFolder);
                            CodeRush.Solution.AddDirectoryToProject(projName, globalResourcesFolder);
                        }
                    }
                }
                    
                // Third, get the App_GlobalResources folder
                ProjectItem globalProjItem = CodeRush.Solution.FindProjectItemByName(project, "App_GlobalResources");
                if (globalProjItem != null)
                    resProjItems = globalProjItem.ProjectItems;
                else
                    // As last resort, get the project root directory
                    resProjItems = project.ProjectItems;
            }

            return AddResourceFromTemplate(project, resProjItems, itemPath, projName, info);
        }

        public static ProjectItem FindProjectItemByName(string fileName)
        {
            // Get Visual Studio Active Project
            Project project = EnvDTEHelper.GetActiveEnvDTEProject();
            if (project == null)
            {
                Log.SendErrorWithStackTrace("Active Project is null.");
                return null;
            }
            return CodeRush.Solution.FindProjectItemByName(project, fileName);
        }

        public static ProjectItem FindProjectItemByPath(string fileName)
        {
            // Get Visual Studio Active Project
            Project project = EnvDTEHelper.GetActiveEnvDTEProject();
            if (project == null)
            {
                Log.SendErrorWithStackTrace("Active Project is null.");
                return null;
            }
            return CodeRush.Solution.FindProjectItemByPath(project, fileName);
        }

        public static Project GetActiveEnvDTEProject()
        {
            // Get Active Project name
            string projName = EnvDTEHelper.GetActiveProjectName();
            return CodeRush.Solution.FindEnvDTEProject(projName);
        }

        /// <summary>
        /// Swaps the .resx extension for ".Designer" plus the project language extension. For
        /// example, Properties\Resources.resx with ".cs" gives Properties\Resources.Designer.cs.
        /// </summary>
        public static string GetDesignerFilePath(string resourceFilePath)
        {
            ProjectElement project = CodeRush.Source.ActiveProject;
            if (project == null)
                return string.Empty;
            string langExt = CodeRush.Language.GetSupportedFileExtensions(project.Language);
            // Designer file name (PrjResName.Designer.PrjLangExt)
            return Path.ChangeExtension(resourceFilePath, STR_Designer + langExt);
        }

        /// <summary>
        /// Builds a full path in the Properties folder when it exists, or in the project directory
        /// otherwise, using the same unique-name rule as the template path.
        /// </summary>
        public static string GetNewResourceFilePath()
        {
            // Gets the Project Tree
            ProjectElement project = CodeRush.Source.ActiveProject;
            if (project == null)
                return string.Empty;
            string projDir = Path.GetDirectoryName(project.FilePath);
            string projPropDir = Path.Combine(projDir, STR_PropertiesFolder);
            if (Directory.Exists(projPropDir))
                projDir = projPropDir;
            string fileName = EnvDTEHelper.GetUniqueFileName(EnvDTEHelper.STR_ResourceFileName);
            return Path.Combine(projDir, fileName);
        }

        /// <summary>
        /// The file name takes precedence: the path is searched only when fileName is empty. If an
        /// existing item is found, ResourceFileAdded is false and nothing is pushed to the undo
        /// stack.
        /// </summary>
        public static ProjectItem GetResourceProjectItem(ResourceInfo info, string fileName, string filePath)
        {
            // Check if there is already a resource file added to the project with the suggested name or path
            if (!string.IsNullOrEmpty(fileName))
            {
                ProjectItem resourceFile = FindProjectItemByName(fileName);
                if (resourceFile != null)
                {
                    info.ResourceFileAdded = false;
                    info.ResourceFilePath = EnvDTEHelper.GetResourceProjectItemFilePath(resourceFile);
                    return resourceFile;
                }
            }
            else if (!string.IsNullOrEmpty(filePath))
            {
                ProjectItem resourceFile = FindProjectItemByPath(filePath);
                if (resourceFile != null)
                {
                    info.ResourceFileAdded = false;
                    info.ResourceFilePath = EnvDTEHelper.GetResourceProjectItemFilePath(resourceFile);
                    return resourceFile;
                }
            }

            // Create a new Resource File
            ProjectItem projResItem = EnvDTEHelper.ExtractResourceTemplateFile(info);
            if (projResItem != null)
            {
                // The undo units below cover only files this call created.
                info.ResourceFileAdded = true;

                string projName = EnvDTEHelper.GetActiveProjectName();
                // Undo/Redo support for the created resource files
                string resourceFileCode = GetFileCode(info.ResourceFilePath);
                string resourceFileDesignerFilePath = EnvDTEHelper.GetDesignerFilePath(info.ResourceFilePath);
                string resourceFileDesignerFileCode = GetFileCode(resourceFileDesignerFilePath);

                CodeRush.UndoStack.Add(new DevExpress.Refactor.Core.CreatedFileUndoUnit(info.ResourceFilePath, resourceFileCode));
                // The designer file gets undo units only when the template produced one, as
                // recorded in AddResourceFromTemplate.
                if (info.DesignerFileAdded)
                    CodeRush.UndoStack.Add(new DevExpress.Refactor.Core.CreatedFileUndoUnit(resourceFileDesignerFilePath, resourceFileDesignerFileCode));

                CodeRush.UndoStack.Add(new DevExpress.Refactor.Core.AddedProjectFileUndoUnit(projName, info.ResourceFilePath));
                if (info.DesignerFileAdded)
                    CodeRush.UndoStack.Add(new DevExpress.Refactor.Core.AddedProjectFileUndoUnit(projName, resourceFileDesignerFilePath));
            }
            return projResItem;
        }

        /// <summary>
        /// Returns an empty string for a null item or when reading the file name throws.
        /// </summary>
        public static string GetResourceProjectItemFilePath(ProjectItem item)
        {
            if (item == null)
                return string.Empty;

            string itemPath = string.Empty;
            try
            {
                // FileNames is 1-based in EnvDTE, so index 1 is the first file name.
                // Any failure is logged and an empty path is returned.
                itemPath = item.get_FileNames(1);
            }
            catch (Exception e)
            {
                Log.SendException("Could not get ProjectItem's file path.", e);
                itemPath = string.Empty;
            }
            return itemPath;
        }

        /// <summary>
        /// Matches by exact string equality of the SourceFile name and the stored resource path, so
        /// paths that differ in case or form do not match.
        /// </summary>
        public static SourceFile GetResourceSourceFile(ResourceInfo info)
        {
            if (info == null)
                return null;
            ProjectElement activeProject = CodeRush.Source.ActiveProject;
            if (activeProject == null)
                return null;
            foreach (SourceFile file in activeProject.AllFiles)
            {
                if (file.Name == info.ResourceFilePath)
                    return file;
            }
            return null;
        }

        /// <summary>
        /// Returns false when there is no active project, because the folder path is then empty.
        /// </summary>
        public static bool HasWebResourcesFolder()
        {
            // Checks if there exists a App_GlobalResouces, which is a web site specific folder
            string appResouces = GetGlobalResourcesFolderPath();
            return !string.IsNullOrEmpty(appResouces) && Directory.Exists(appResouces);
        }

        /// <summary>
        /// Does nothing for a null item or a web site. Errors from the generator are logged rather
        /// than thrown.
        /// </summary>
        public static void RunCustomTool(ProjectItem resProjectItem)
        {
            if (resProjectItem == null)
                return;
            // Web sites don't support custom tools or designers
            if (IsWebSite)
                return;
            try
            {
                try
                {
                    // The item is saved first so the custom tool reads the current file contents;
                    // a failed save is ignored and the tool still runs.
                    string projPath = resProjectItem.get_FileNames(1);
                    resProjectItem.Save(projPath);
                }
                catch { }
                // Object is not a VSProjectItem for project kinds outside VSLangProj, and then no
                // tool is run.
                VSProjectItem vSProjItem = resProjectItem.Object as VSProjectItem;
                if (vSProjItem != null)
                    vSProjItem.RunCustomTool();
            }
            catch (Exception ex)
            {
                Log.SendException("Could not run CustomTool", ex);
            }
        }

        /// <summary>
        /// False when there is no active project.
        /// </summary>
        public static bool IsWebSite
        {
            get
            {
                ProjectElement project = CodeRush.Source.ActiveProject;
                return project != null && project.IsWebSite;
            }
        }
    }
}
