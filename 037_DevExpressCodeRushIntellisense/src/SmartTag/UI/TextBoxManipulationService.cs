/*
 * Edits and focuses the TextBox this service is attached to. The Handle methods apply delete,
 * backspace, caret moves, typing, paste and select-all directly to the box, and each does nothing
 * when no TextBox is attached. The box takes focus when it becomes visible, or when it becomes
 * enabled while visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Mvvm.UI;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    public class TextBoxManipulationService : ServiceBase, ITextBoxManipulationService {
        protected override void OnAttached() {
            base.OnAttached();
            if(AssociatedObject != null) {
                AssociatedObject.IsVisibleChanged += ehIsVisibleChanged;
                AssociatedObject.IsEnabledChanged += ehIsEnabledChanged;
            }
        }

        /// <summary>
        /// Focuses only on becoming enabled; disabling does nothing.
        /// </summary>
        void ehIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
            try {
                if(AssociatedObject.IsEnabled)
                    FocuseTextBox();
            }
            catch(Exception ex) {
                Log.SendException(ex);
            }
        }

        void ehIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            try {
                FocuseTextBox();
            }
            catch(Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// A hidden box is never focused, so a change to hidden is ignored.
        /// </summary>
        void FocuseTextBox() {
            if(AssociatedObject.IsVisible)
                AssociatedObject.Focus();
        }

        protected override void OnDetaching() {
            if(AssociatedObject != null) {
                AssociatedObject.IsVisibleChanged -= ehIsVisibleChanged;
                AssociatedObject.IsEnabledChanged -= ehIsEnabledChanged;
            }
            base.OnDetaching();
        }
        protected override System.Type AssociatedType {
            get { return typeof(TextBox); }
        }
        public virtual TextBox TextBox {
            get { return AssociatedObject as TextBox; }
        }

        public bool IsFocused { get { return TextBox != null && TextBox.IsFocused; } }

        /// <summary>
        /// With a selection, the selection is deleted through HandleCharTyped. Otherwise the
        /// character after the caret is removed and the caret stays put. Example: "abc" with caret
        /// 1 gives "ac" with caret 1; a caret at the end does nothing.
        /// </summary>
        public void HandleDelete() {
            if(TextBox == null || string.IsNullOrEmpty(TextBox.Text))
                return;
            if(TextBox.SelectionLength > 0) {
                HandleCharTyped(string.Empty);
                return;
            }
            string text = TextBox.Text;
            int caretIndex = TextBox.CaretIndex;
            if(caretIndex >= text.Length)
                return;
            TextBox.Text = text.Remove(caretIndex, 1);
            // The caret is set again after Text is replaced, so it stays where it was.
            TextBox.CaretIndex = caretIndex;
        }

        public void HandleSelectAll() {
            if(TextBox == null || string.IsNullOrEmpty(TextBox.Text))
                return;
            TextBox.SelectAll();
        }

        /// <summary>
        /// Removes the character before the caret and ignores any selection. Example: "abc" with
        /// caret 3 gives "ab" with caret 2, and with caret 1 gives "bc" with caret 0; caret 0 does
        /// nothing.
        /// </summary>
        public void HandleBackspace() {
            if(TextBox == null)
                return;
            string text = TextBox.Text;
            int caretIndex = TextBox.CaretIndex;
            if(caretIndex == 0 || string.IsNullOrEmpty(text))
                return;
            if(caretIndex >= text.Length) {
                TextBox.Text = text.Substring(0, text.Length - 1); ;
                TextBox.CaretIndex = (TextBox.Text.Length);
            }
            else {
                text = text.Remove(caretIndex - 1, 1);
                TextBox.Text = text;
                TextBox.CaretIndex = caretIndex - 1;
            }
        }

        public void HandleEditorPaste() {
            if(TextBox == null)
                return;
            TextBox.Paste();
        }

        /// <summary>
        /// Replaces the selection, or inserts at the caret when there is none, then puts the caret
        /// after the inserted text. Example: "ab" with caret 1, typing "xy", gives "axyb" with
        /// caret 3.
        /// </summary>
        public void HandleCharTyped(string typedString) {
            if(TextBox == null)
                return;
            int caretIndex = TextBox.CaretIndex;
            TextBox.SelectedText = typedString;
            TextBox.CaretIndex = caretIndex + typedString.Length;
            TextBox.SelectionLength = 0;
        }

        /// <summary>
        /// With a selection, the caret jumps to its end; otherwise it moves one place right,
        /// stopping at the text length. Either way the selection is cleared.
        /// </summary>
        public void HandleRight() {
            if(TextBox == null || string.IsNullOrEmpty(TextBox.Text))
                return;

            if(TextBox.SelectionLength > 0)
                TextBox.CaretIndex = TextBox.SelectionStart + TextBox.SelectionLength;
            else {
                int caretIndex = TextBox.CaretIndex;
                if(caretIndex < TextBox.Text.Length)
                    TextBox.CaretIndex = caretIndex + 1;
            }
            TextBox.SelectionLength = 0;
        }

        /// <summary>
        /// Mirror of HandleRight: the caret goes to the selection start, or moves one place left,
        /// stopping at 0.
        /// </summary>
        public void HandleLeft() {
            if(TextBox == null || string.IsNullOrEmpty(TextBox.Text))
                return;
            if(TextBox.SelectionLength > 0)
                TextBox.CaretIndex = TextBox.SelectionStart;
            else {
                int caretIndex = TextBox.CaretIndex;
                if(caretIndex > 0)
                    TextBox.CaretIndex = caretIndex - 1;
            }
            TextBox.SelectionLength = 0;
        }
    }
}
