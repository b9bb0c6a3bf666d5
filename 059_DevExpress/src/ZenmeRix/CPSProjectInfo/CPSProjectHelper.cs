/*
 * Maps Roslyn workspace data back to EnvDTE projects and ReferenceInfo objects, matching projects
 * by comparing file paths without regard to case. CPSProjectHelper resolves a DTE project to its
 * Roslyn ProjectId. It also resolves a referenced ProjectId back to a DTE project by scanning the
 * DTE solution. CPSProjectInfo uses these helpers to list a project's references from the
 * workspace's current solution, metadata references first and then project references.
 */
namespace DevExpress.ZenmeRix.CPSProjectInfo {
    using System.Linq;
    using EnvDTE;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Projects;
    using ProjectInfo = DevExpress.ZenmeRix.Projects.ProjectInfo;
    using Microsoft.CodeAnalysis;

    internal static class CPSProjectHelper {
        /// <summary>
        /// Goes from the Roslyn id to the Roslyn project and its FilePath. It then scans the
        /// projects from EnvDTEUtils.GetProjects for a FileName that matches, ignoring case. A
        /// missing solution, project, DTE or project list at any step returns null.
        /// </summary>
        static EnvDTE.Project FindProjectByID(ProjectId id, EnvDTE.Project project, Workspace workspace) {
            Microsoft.CodeAnalysis.Solution solution = workspace.CurrentSolution;
            if(solution == null)
                return null;
            Microsoft.CodeAnalysis.Project roslynProject = solution.GetProject(id);
            if(roslynProject == null)
                return null;
            // The given project is used only to reach the DTE and its whole solution; the match is
            // made against the solution's projects.
            EnvDTE.DTE dte = project.DTE;
            if(dte == null)
                return null;
            EnvDTE.Solution dteSolution = dte.Solution;
            if(dteSolution == null)
                return null;
            var projects = EnvDTEUtils.GetProjects(dteSolution);
            if(projects == null)
                return null;
            foreach(var item in projects) {
                EnvDTE.Project currentProject = item as EnvDTE.Project;
                if(currentProject != null) {
                    if(string.Compare(currentProject.FileName, roslynProject.FilePath, true) == 0)
                        return currentProject;
                }
            }
            return null;
        }
        /// <summary>
        /// Only PortableExecutableReference values produce a result, with Name from Display and
        /// FullPath from FilePath; every other kind of reference returns null.
        /// </summary>
        public static ReferenceInfo CreateReferenceInfo(MetadataReference reference, EnvDTE.Project project) {
            var portableExecutableReference = reference as PortableExecutableReference;
            if(portableExecutableReference == null)
                return null;
            var result = new ReferenceInfo {
                Project = project,
                Name = portableExecutableReference.Display,
                FullPath = portableExecutableReference.FilePath
            };
            return result;
        }
        public static ProjectId GetProjectId(Microsoft.CodeAnalysis.Workspace workspace, EnvDTE.Project project) {
            Microsoft.CodeAnalysis.Solution solution = workspace.CurrentSolution;
            if(solution == null)
                return null;
            // The first project whose FilePath equals the DTE FileName, ignoring case, is chosen,
            // so with duplicate paths the earlier one in enumeration order wins.
            var currentProject = solution.Projects.FirstOrDefault((p) => string.Compare(p.FilePath, project.FileName, true) == 0);
            if(currentProject == null)
                return null;
            return currentProject.Id;
        }
        /// <summary>
        /// Project reference info carries no Name or FullPath, and ReferencedProject is null when
        /// the referenced project has no DTE counterpart.
        /// </summary>
        public static ReferenceInfo CreateReferenceInfo(ProjectReference reference, EnvDTE.Project project, Microsoft.CodeAnalysis.Workspace workspace) {
            var result = new ReferenceInfo {
                Project = project,
                ReferencedProject = FindProjectByID(reference.ProjectId, project, workspace)
            };
            return result;
        }
    }

    internal class CPSProjectInfo : ProjectInfo {
        Microsoft.CodeAnalysis.Workspace _Workspace;
        public CPSProjectInfo(EnvDTE.Project project, Microsoft.CodeAnalysis.Workspace workspace)
            : base(project) {
            _Workspace = workspace;
        }
        /// <summary>
        /// Reads the current solution on each call, so the array is a snapshot. Non-file metadata
        /// references appear as null entries because the helper returns null for them.
        /// </summary>
        public override ReferenceInfo[] GetAssemblyReferences() {
            ProjectId projectId = CPSProjectHelper.GetProjectId(_Workspace, Project);
            var project = _Workspace.CurrentSolution.GetProject(projectId);
            var result = new System.Collections.Generic.List<ReferenceInfo>();
            // An unknown project gives an empty array rather than null.
            if(project == null)
                return result.ToArray();
            foreach(var reference in project.MetadataReferences)
                result.Add(CPSProjectHelper.CreateReferenceInfo(reference, Project));
            foreach(var reference in project.ProjectReferences)
                result.Add(CPSProjectHelper.CreateReferenceInfo(reference, Project, _Workspace));
            return result.ToArray();
        }
    }
}
