/*
 * Access to the Solution Explorer hierarchy and its window.
 */
using EnvDTE;

namespace DevExpress.CodeRush.VisualStudio.Services {
    public interface ISolutionExplorerProvider {
        UIHierarchy SolutionExplorer { get; }
        Window SolutionExplorerWindow { get; }
    }
}
