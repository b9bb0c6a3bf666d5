/*
 * Text box editing driven from outside: delete, backspace, select all, paste, typed strings, and
 * moves left and right. It also tells whether the box is focused.
 */
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Intellisense.SmartTag.UI.FilterEdit;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    public interface ITextBoxManipulationService {
        bool IsFocused { get; }
        void HandleDelete();
        void HandleSelectAll();
        void HandleBackspace();
        void HandleEditorPaste();

        void HandleCharTyped(string typedString);
        void HandleRight();
        void HandleLeft();
    }
}
