/*
 * Reports a character typed in a text view, along with which of Ctrl, Alt and Shift were held.
 * SetValues takes a snapshot of Control.ModifierKeys when it runs, so the flags reflect the
 * keyboard at the moment the arguments were filled, not when a handler reads them.
 */
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core
{
    public class EditorCharacterTypedEventArgs : EditorEventArgs
    {
        private char _Character;
        private Keys _ModifierKeys;

        internal EditorCharacterTypedEventArgs()
        {
            SetValues(null, '\x0');
        }

        internal EditorCharacterTypedEventArgs(TextView aTextView, char aCharacter)
        {
            SetValues(aTextView, aCharacter);
        }

        internal void SetValues(TextView aTextView, char aCharacter)
        {
            base.SetValues(aTextView);

            _Character = aCharacter;
            _ModifierKeys = Control.ModifierKeys;
        }

        public override string ToString()
        {
            return @"{" + string.Format("Char = {0}, Ctrl Down = {1}, Alt Down = {2}, Shift Down = {3}", this.Character, this.IsCtrlKeyDown, this.IsAltKeyDown, this.IsShiftKeyDown) + @"}";
        }

        public char Character { get { return _Character; } }

        /// <summary>
        /// Each flag masks the snapshot: with Ctrl and Shift held, IsCtrlKeyDown and IsShiftKeyDown
        /// are true and IsAltKeyDown is false.
        /// </summary>
        public bool IsAltKeyDown { get { return (_ModifierKeys & Keys.Alt) == Keys.Alt; } }

        public bool IsCtrlKeyDown { get { return (_ModifierKeys & Keys.Control) == Keys.Control; } }

        public bool IsShiftKeyDown { get { return (_ModifierKeys & Keys.Shift) == Keys.Shift; } }
    }
}
