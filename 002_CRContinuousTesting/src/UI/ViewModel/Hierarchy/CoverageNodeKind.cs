/*
 * Levels of the coverage hierarchy, from method up to project.
 */
namespace CR_ContinuousTesting.UI.ViewModel.Hierarchy
{
    public enum CoverageNodeKind
    {
        Method,
        Type,
        Namespace,
        Project
    }
}
