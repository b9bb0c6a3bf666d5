using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_ContinuousTesting.Core
{
    /// <summary>Opens a file in the editor and puts the caret at a line and offset (a method's first sequence point).</summary>
    public class NavigationService : INavigationService
    {
        public void NavigateTo(string filePath, int line, int offset)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            CodeRush.File.Activate(filePath);
            CodeRush.Caret.MoveTo(new SourcePoint(line, offset));
        }
    }
}
