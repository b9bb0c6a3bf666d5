/*
 * Shows the smart tag popup and reports whether a dialog is currently active.
 */
namespace DevExpress.CodeRush.Intellisense.SmartTag {
    public interface IMainWindowSmartTagPlacer {
        void ShowPopup();
        bool DialogActive { get; }
    }
}
