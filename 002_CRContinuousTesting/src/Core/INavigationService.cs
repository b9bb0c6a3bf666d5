/*
 * Navigates to a position in a file, given as a line and an offset.
 */
namespace CR_ContinuousTesting.Core
{
    public interface INavigationService
    {
        void NavigateTo(string filePath, int line, int offset);
    }
}
