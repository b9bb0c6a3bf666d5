/*
 * Answers two project questions for callers: the default namespace of a project file, and whether
 * a Roslyn project is backed by a CPS project in the open solution. The namespace comes from the
 * project file's XML when the MSBuild project loader type can be loaded. Otherwise it comes from
 * Visual Studio's own project data through VsUtils. The CPS check matches the Roslyn project to a
 * solution project by file path, then tests that project's capabilities.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.VisualStudio.QuickFileNav;
using DevExpress.CodeRush.VisualStudio.Utils;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.Shell.Interop;
using System.Composition;
using System.Xml;

namespace DevExpress.CodeRush.VisualStudio {
    [Export(typeof(IProjectOperationsService))]
    [Shared]
    public class VSProjectOperationsService : IProjectOperationsService {
        [Import]
        public DevExpress.CodeRush.Platform.IServiceProviderFactory ServiceProviderFactory { get; set; }

        public string GetDefaultNamespace(string projectFilePath) {
            // The check is whether the type can be loaded, not whether it is used. When it loads,
            // the project file is read directly and VsUtils is not called.
            if (ReflectionUtils.GetType("Microsoft.CodeAnalysis.Workspaces.Desktop", "Microsoft.CodeAnalysis.MSBuild.MSBuildProjectLoader") != null)
                return GetDefaultNamespaceFromProjectFile(projectFilePath);
            return VsUtils.GetDefaultNamespace(ServiceProviderFactory?.GetGlobalServiceProvider(), projectFilePath);
        }

        private string GetDefaultNamespaceFromProjectFile(string projectFilePath) {
            if (string.IsNullOrEmpty(projectFilePath))
                return null;
            try {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(projectFilePath);
                // The first RootNamespace element anywhere in the file is used. A file that is
                // missing or unreadable, or has no such element, gives null, and an empty element
                // gives an empty string.
                var items = doc.GetElementsByTagName("RootNamespace");
                if (items == null || items.Count == 0)
                    return null;
                var element = items.Item(0) as XmlElement;
                if (element == null)
                    return null;
                return element.InnerText;
            } catch {
            }
            return null;
        }

        public bool IsCpsProject(Project project) {
            if (string.IsNullOrEmpty(project?.FilePath))
                return false;

            var vsSolution = VsUtils.GetActiveVsSolution(ServiceProviderFactory?.GetGlobalServiceProvider());
            if (vsSolution == null)
                return false;

            var projects = VsUtils.GetProjectsInSolution(vsSolution, __VSENUMPROJFLAGS.EPF_ALLPROJECTS);
            if (projects == null)
                return false;

            // Only solution projects that are IVsProject and pass CanProcessProject are compared.
            // The first one whose full name equals the file path, ignoring case, decides the
            // result through the "CPS" capability. If no project matches, the result is false.
            foreach (var vsProject in projects) {
                var vsProject1 = vsProject as IVsProject;
                if (vsProject1 == null)
                    continue;

                if (!VSProjectItemsInformationProvider.CanProcessProject(vsProject1 as IVsHierarchy))
                    continue;
                string fileName = VsUtils.GetProjectFullName(vsProject1);
                if (string.IsNullOrEmpty(fileName))
                    continue;
                if (string.Compare(fileName, project.FilePath, true) == 0)
                    return Microsoft.VisualStudio.Shell.PackageUtilities.IsCapabilityMatch(vsProject, "CPS");
            }
            return false;
        }
    }
}
