/*
 * A grouping choice shown with a caption and an icon.
 */
namespace CR_ContinuousTesting.UI.ViewModel.Hierarchy
{
    public interface IGroupMode
    {
        string Caption { get; }
        string Icon { get; }
    }
}
