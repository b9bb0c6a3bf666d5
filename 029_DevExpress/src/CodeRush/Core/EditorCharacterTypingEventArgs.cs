/*
 * Reports a character about to be typed in a text view and lets a handler cancel it through
 * Cancel. SetValues captures Control.ModifierKeys at that moment and resets Cancel to false, so a
 * reused instance never starts out already cancelled.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
    public class EditorCharacterTypingEventArgs : EditorEventArgs
    {
        private char _Character;
        private bool _Cancel;
        /// <summary>
        /// Modifier state as it was when SetValues ran.
        /// </summary>
        private Keys _ModifierKeys;

        internal EditorCharacterTypingEventArgs()
        {
            SetValues(null, '\x0');
        }

        internal EditorCharacterTypingEventArgs(TextView aTextView, char aCharacter)
        {
            SetValues(aTextView, aCharacter);
        }

        internal void SetValues(TextView aTextView, char aCharacter)
        {
            base.SetValues(aTextView);

            _Character = aCharacter;
            _ModifierKeys = Control.ModifierKeys;
            _Cancel = false;
        }

        public override string ToString()
        {
            // Example: typing 'A' with only Shift held gives {Char = A, Ctrl Down = False, Alt
            // Down = False, Shift Down = True}.
            return @"{" + string.Format("Char = {0}, Ctrl Down = {1}, Alt Down = {2}, Shift Down = {3}", this.Character, this.IsCtrlKeyDown, this.IsAltKeyDown, this.IsShiftKeyDown) + @"}";
        }

        public char Character { get { return _Character; } }

        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }

        public bool IsAltKeyDown { get { return (_ModifierKeys & Keys.Alt) == Keys.Alt; } }

        public bool IsCtrlKeyDown { get { return (_ModifierKeys & Keys.Control) == Keys.Control; } }

        public bool IsShiftKeyDown { get { return (_ModifierKeys & Keys.Shift) == Keys.Shift; } }
    }
}
