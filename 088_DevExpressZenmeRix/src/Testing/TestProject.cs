/*
 * Creates a Visual Studio project inside a TestSolution from a project template embedded in this
 * assembly, and adds files and references to it. The constructor extracts the template for the
 * language and the running Visual Studio version into a temp file, and chooses a project name. It
 * then increments the solution's ProjectCount, deletes any folder already at the target path, and
 * calls AddFromTemplate. AddFile writes text into a file beside the project file and passes it to
 * AddFromFileCopy. When the file lies in a subfolder of the temp directory, AddFromFileCopy first
 * creates matching project folders.
 */
using System;
using System.IO;
using System.Reflection;
using EnvDTE;
using VSLangProj;
using DevExpress.CodeRush.Core;
using Project = EnvDTE.Project;
using VSProject = VSLangProj.VSProject;

namespace DevExpress.ZenmeRix.Testing {
    public class TestProject {
        /// <summary>
        /// Set by the constructor; FullName and AddFile check it for null.
        /// </summary>
        private Project m_Project = null;
        internal TestProject(TestSolution solution, Language language)
            : this(solution, language, null) {
        }
        /// <summary>
        /// Overwritten in the constructor with the solution's project count at that moment, and
        /// used only to build default names.
        /// </summary>
        private int g_Counter = 1;
        private string _SolutionName = string.Empty;
        /// <summary>
        /// With no name, the first project of a solution whose DefaultName is "TestSolution.sln" is
        /// named "NewProject0TestSolution.sln". ProjectCount is incremented only after naming, so
        /// the next project is "NewProject1TestSolution.sln".
        /// </summary>
        internal TestProject(TestSolution solution, Language language, string name) {
            string pathName = ExtractProjectTemplateFile(language);
            g_Counter = solution.ProjectCount;
            _SolutionName = solution.DefaultName;
            string projectName = name;
            if (projectName == null || projectName.Length == 0)
                projectName = GetNextProjectName();
            solution.ProjectCount++;
            string newPath = Path.Combine(Path.GetFullPath(solution.DirectoryPath), projectName);
            // Deletes any folder left at the target path, recursively, so the template is applied
            // into a fresh folder.
            if (newPath != null && newPath != string.Empty && Directory.Exists(newPath))
                Directory.Delete(newPath, true);
            m_Project = solution.Solution.AddFromTemplate(pathName, newPath, projectName, false);
            // The temp template file is handed to the cleanup helper instead of being deleted
            // here.
            FileCleanUpHelper.AddFile(pathName);
        }
        /// <summary>
        /// GetTempFileName creates an empty file, which is deleted; the template is then written
        /// under the same name with the project extension. XAML and JavaScript read the CSharp
        /// template, while ASP keeps its own resource name and uses the .csproj extension.
        /// </summary>
        private static string ExtractProjectTemplateFile(Language language) {
            string projectExt = GetProjectExtFromLanguageID(language);
            string path = Path.GetTempFileName();
            if (File.Exists(path))
                File.Delete(path);
            path = Path.ChangeExtension(path, projectExt);
            // Example: C# under VS2010 reads resource
            // "DevExpress.ZenmeRix.Testing.Templates._10._0.CSharp.Project".
            string projectResourceName = string.Format("DevExpress.ZenmeRix.Testing.Templates.{0}.{1}.Project", GetVisualStudioVersion(), language);
            if (language == Language.XAML || language == Language.JavaScript)
                projectResourceName = string.Format("DevExpress.ZenmeRix.Testing.Templates.{0}.{1}.Project", GetVisualStudioVersion(), Language.CSharp);
            // A missing resource makes GetManifestResourceStream return null, and reading its
            // Length then throws NullReferenceException.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(projectResourceName)) {
                int fileSize = (int)stream.Length;
                byte[] fileBytes = new byte[fileSize];
                stream.Read(fileBytes, 0, fileSize);
                using (FileStream newProject = new FileStream(path, System.IO.FileMode.Create, FileAccess.Write)) {
                    newProject.Write(fileBytes, 0, fileSize);
                    newProject.Flush();
                }
            }
            return path;
        }
        /// <summary>
        /// VS2012, VS2013 and VS2015 all map to the "_11._0" template folder. Unknown versions give
        /// an empty segment in the resource name.
        /// </summary>
        private static string GetVisualStudioVersion() {
            switch (DevExpress.CodeRush.Core.CodeRush.VSSettings.VisualStudioVersion) {
                case DevExpress.CodeRush.Core.VisualStudioVersion.VS2002:
                    return "_7._0";
                case DevExpress.CodeRush.Core.VisualStudioVersion.VS2003:
                    return "_7._1";
                case DevExpress.CodeRush.Core.VisualStudioVersion.VS2005:
                    return "_8._0";
                case DevExpress.CodeRush.Core.VisualStudioVersion.VS2008:
                    return "_9._0";
                case DevExpress.CodeRush.Core.VisualStudioVersion.VS2010:
                    return "_10._0";
                case DevExpress.CodeRush.Core.VisualStudioVersion.VS2012:
                    return "_11._0";
                case DevExpress.CodeRush.Core.VisualStudioVersion.VS2013:
                    return "_11._0";
                case DevExpress.CodeRush.Core.VisualStudioVersion.VS2015:
                    return "_11._0";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// C++ uses .vcxproj from VS2010 onward and .vcproj before that. ASP, XAML and JavaScript
        /// use .csproj, and Unspecified gets an empty extension.
        /// </summary>
        private static string GetProjectExtFromLanguageID(Language language) {
            switch (language) {
                case Language.CSharp:
                    return ".csproj";
                case Language.Basic:
                    return ".vbproj";
                case Language.CPlusPlus:
                case Language.ManagedCPlusPlus:
                    if (DevExpress.CodeRush.Core.CodeRush.VSSettings.VersionAtLeast(DevExpress.CodeRush.Core.VisualStudioVersion.VS2010))
                        return ".vcxproj";
                    return ".vcproj";
                case Language.ASP:
                    return ".csproj";
                case Language.XAML:
                    return ".csproj";
                case Language.JavaScript:
                    return ".csproj";
                default:
                    return string.Empty;
            }
        }
        private string GetNextProjectName() {
            return "NewProject" + g_Counter + SolutionName;
        }
        /// <summary>
        /// Looks for an existing folder by case-insensitive name and otherwise adds one. Returns
        /// null for an empty folder name or a null collection.
        /// </summary>
        private ProjectItem GetOrAddFolder(string folder, ProjectItems items) {
            if (string.IsNullOrEmpty(folder) || items == null)
                return null;
            foreach (ProjectItem item in items) {
                if (String.Compare(item.Name, folder, true) == 0)
                    return item;
            }
            return items.AddFolder(folder, "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}");
        }
        /// <summary>
        /// Path.GetDirectoryName drops the temp path's trailing separator. For example, temp
        /// "C:\Temp\" and file "C:\Temp\A\B\x.cs" give the folders "A" and "B", so B's items are
        /// returned. Files outside the temp directory, or directly in it, go to the project root.
        /// </summary>
        private ProjectItems AddFoldersIfNeeded(string filePath) {
            ProjectItems result = m_Project.ProjectItems;
            string tempFolder = Path.GetDirectoryName(Path.GetTempPath());
            if (string.IsNullOrEmpty(tempFolder))
                return result;
            string itemFolder = Path.GetDirectoryName(filePath);
            if (string.IsNullOrEmpty(itemFolder))
                return result;
            if (String.Compare(tempFolder, itemFolder, true) == 0)
                return result;
            if (!itemFolder.ToLower().StartsWith(tempFolder.ToLower()))
                return result;
            string[] folders = itemFolder.Substring(tempFolder.Length).Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string folder in folders) {
                ProjectItem nextFolder = GetOrAddFolder(folder, result);
                if (nextFolder == null)
                    return result;
                result = nextFolder.ProjectItems;
            }
            return result;
        }
        /// <summary>
        /// Before copying, checks items whose name begins the file name for a child with exactly
        /// that name, and returns that child instead of adding a duplicate. Otherwise DTE copies
        /// the file into the chosen folder.
        /// </summary>
        public ProjectItem AddFromFileCopy(string filePath) {
            ProjectItems items = AddFoldersIfNeeded(filePath);
            string name = Path.GetFileName(filePath);
            foreach (ProjectItem item in items) {
                if (name.StartsWith(item.Name)) {
                    foreach (ProjectItem p in item.ProjectItems) {
                        if (p.Name == name)
                            return p;
                    }
                }
            }
            return items.AddFromFileCopy(filePath);
        }
        /// <summary>
        /// Adds the reference only when the project object is a VSProject; otherwise it does
        /// nothing. Any failure is rethrown wrapped, with the original exception as its inner
        /// exception.
        /// </summary>
        public void AddReference(string reference) {
            try {
                VSProject vs = m_Project.Object as VSProject;
                if (vs != null)
                    vs.References.Add(reference);
            }
            catch (Exception e) {
                throw new Exception("Can't add reference" + reference, e);
            }
        }
        public void AddFile(string fileName, string[] strings) {
            AddFile(fileName, strings, FileMode.Create);
        }
        /// <summary>
        /// Returns null without writing when the project, the file name, the project file path or
        /// its directory is missing. With no strings, the file is still opened with fileMode and
        /// closed, but it is not added and null is returned. Non-empty strings are written back to
        /// back with no separators. Both streams are closed before AddFromFileCopy so that the copy
        /// sees the full contents.
        /// </summary>
        public ProjectItem AddFile(string fileName, string[] strings, FileMode fileMode) {
            if (m_Project == null || fileName == null || fileName == string.Empty)
                return null;
            if (FullName == null || FullName == string.Empty)
                return null;
            string dir = Path.GetDirectoryName(FullName);
            if (dir == null || dir == string.Empty)
                return null;
            string path = Path.Combine(dir, fileName);
            FileStream fs = new FileStream(path, fileMode);
            if (strings == null || strings.Length == 0) {
                fs.Close();
                return null;
            }
            StreamWriter sw = new StreamWriter(fs);
            string s = string.Empty;
            for (int i = 0; i < strings.Length; i++) {
                s = strings[i];
                if (s != null && s != string.Empty)
                    sw.Write(s);
            }
            sw.Close();
            fs.Close();
            return AddFromFileCopy(path);
        }
        /// <summary>
        /// Path of the project file as reported by DTE, or null when there is no project.
        /// </summary>
        public string FullName {
            get {
                if (m_Project == null)
                    return null;
                return m_Project.FileName;
            }
        }
        public Project Project {
            get {
                return m_Project;
            }
        }
        /// <summary>
        /// Never returns null, so GetNextProjectName can append it directly.
        /// </summary>
        private string SolutionName {
            get {
                if (_SolutionName == null)
                    return string.Empty;
                return _SolutionName;
            }
        }
    }
}
