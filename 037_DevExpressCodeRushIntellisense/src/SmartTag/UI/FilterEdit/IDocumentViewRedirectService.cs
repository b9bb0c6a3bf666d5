/*
 * Forwards editor input to another view: typed strings, paste, select all and raw key presses. It
 * also reports whether that view is focused.
 */
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI.FilterEdit {
    public interface IDocumentViewRedirectService {
        void SelectAll();
        void HandleCharTyped(string typedString);
        void HandleEditorPaste();
        void Redirect(KeyPressedEventArgs ea);
        bool IsFocused { get; }
    }
}
