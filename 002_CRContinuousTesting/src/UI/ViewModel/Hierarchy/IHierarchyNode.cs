/*
 * Expansion and selection state of a hierarchy tree node.
 */
namespace CR_ContinuousTesting.UI.ViewModel.Hierarchy
{
    public interface IHierarchyNode
    {
        bool IsExpanded { get; set; }
        bool IsSelected { get; set; }
    }
}
