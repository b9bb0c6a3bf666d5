/*
 * Keyboard navigation for a tree view: Home, End, up, down, page up, page down, left and right.
 * Each call returns a bool result.
 */
namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    public interface ITreeViewNavigationService {
        bool End();
        bool HandleDown();
        bool HandleUp();
        bool Home();
        bool HandlePageUp();
        bool HandlePageDown();
        bool HandleLeft();
        bool HandleRight();
    }
}
