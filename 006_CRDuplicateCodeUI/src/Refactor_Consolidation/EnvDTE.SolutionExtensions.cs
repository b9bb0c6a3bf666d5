/*
 * Static helpers over a parsed solution. One picks a project name whose folder does not yet exist
 * beside the solution file, and the others find a project by file path. A null solution gives
 * false or null.
 */
using System.IO;
using DevExpress.CodeRush.Core;
using EnvDTE;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Consolidation {
    public static class SolutionExtensions {

        private static bool ProjectDirectoryExists(SolutionElement solution, string projectName) {
            if (solution == null)
                return false;
            try {
                // Any path error counts as the folder not existing, so the name is treated as
                // free.
                return Directory.Exists(Path.Combine(Path.GetDirectoryName(solution.FilePath), projectName));
            } catch {
                return false;
            }
        }

        public static string GetUniqueProjectName(SolutionElement solution, string projectName) {
            if (string.IsNullOrEmpty(projectName))
                return string.Empty;
            // Numbers are appended until a free folder name is found, for example Lib, then Lib1,
            // then Lib2.
            int i = 1;
            string result = projectName;
            while (ProjectDirectoryExists(solution, result)) {
                result = projectName + i;
                i++;
            }
            return result;
        }

        public static bool ContainsProject(SolutionElement solution, string projectPath) {
            if (solution == null)
                return false;
            foreach (ProjectElement project in solution.AllProjects) {
                // Paths are compared ignoring case here, while GetProjectElement requires an exact
                // match.
                if (string.Compare(project.FilePath, projectPath, true) == 0)
                    return true;
            }
            return false;
        }

        public static ProjectElement GetProjectElement(SolutionElement solution, string projectPath) {
            if (solution == null)
                return null;
            foreach (ProjectElement project in solution.AllProjects) {
                if (project.FilePath == projectPath)
                    return project;
            }
            return null;
        }

    }
}
