/*
 * Wraps one keystroke as a key code plus a packed key-state word laid out like the flags of a
 * Win32 keystroke message, and decodes that word's bit fields into properties such as scan code,
 * repeat count, previous-state, extended and context flags. Ctrl and Shift come from a modifier
 * snapshot taken at construction or supplied by the caller, while Alt is read from the context bit
 * of the key state. Tests such as CheckKeyChar combine the scan code, mapped through the keyboard
 * layout, with those modifier flags. Display names and modifier names are delegated to
 * KeyboardUtils.
 */
using System;
using System.Windows.Forms;
namespace DevExpress.CodeRush.Win32 {
    public abstract class BaseKeyEventArgs : EventArgs, DevExpress.CodeRush.Platform.IKeyArgs {
        protected enum PreviousKeyState {
            Down = 0,
            Up = 1
        }
        /// <summary>
        /// Bit masks over the key-state word: bit 31 transition, bit 30 previous state, bit 29
        /// context, bit 24 extended key, bits 16 to 23 scan code and bits 0 to 15 repeat count;
        /// unchecked is needed because 0x80000000 does not fit in a signed int.
        /// </summary>
        const int KEYSTATE_TransitionStateFlag = unchecked((int)0x80000000);
        const int KEYSTATE_PreviousKeyStateFlag = (int)0x40000000;
        const int KEYSTATE_ContextCode = (int)0x20000000;
        const int KEYSTATE_ExtendedKeyFlag = (int)0x01000000;
        const int KEYSTATE_ScanCodeMask = (int)0x00FF0000;
        const int KEYSTATE_RepeatCountMask = (int)0x0000FFFF;
        const uint RAltVCode = 165;
        private int _KeyCode;
        private int _KeyState;
        private bool _RAltPressed;
        private Keys _ModifierKeys;
        /// <summary>
        /// Modifiers are captured when the object is built, so later reads report that moment and
        /// not the live keyboard; GetAsyncKeyState returns a negative value while the key is down,
        /// which is why only the sign is tested.
        /// </summary>
        protected internal BaseKeyEventArgs(int keyCode, int keyState) {
            _KeyCode = keyCode;
            _KeyState = keyState;
            _ModifierKeys = Control.ModifierKeys;
            _RAltPressed = NativeMethods.GetAsyncKeyState(RAltVCode) < 0;
        }
        /// <summary>
        /// Takes the modifier state from the caller without polling the keyboard, so every property
        /// depends only on the arguments.
        /// </summary>
        protected internal BaseKeyEventArgs(int keyCode, int keyState, Keys modifierKeys, bool rAltPressed) {
            _KeyCode = keyCode;
            _KeyState = keyState;
            _ModifierKeys = modifierKeys;
            _RAltPressed = rAltPressed;
        }
        /// <summary>
        /// A set bit 30 means the key was already down before this message, so set maps to Down and
        /// clear to Up; e.g. a state of 0x40000001 reports Down.
        /// </summary>
        private PreviousKeyState GetPreviousKeyState() {
            if ((_KeyState & KEYSTATE_PreviousKeyStateFlag) != KEYSTATE_PreviousKeyStateFlag)
                return PreviousKeyState.Up;
            else
                return PreviousKeyState.Down;
        }
        /// <summary>
        /// Alt here is the context bit of the key state, not the snapshot, so an event built with
        /// Keys.Alt in modifierKeys but no context bit still counts as unshifted.
        /// </summary>
        public bool KeyCodeIsUnshiftedAndEquals(int keyCode) {
            return KeyCode == keyCode && !CtrlKeyDown && !AltKeyDown && !ShiftKeyDown;
        }
        /// <summary>
        /// Map type 1 converts a scan code to a virtual key without telling left and right keys
        /// apart; MapVirtualLeftRight uses type 3, which does.
        /// </summary>
        private uint MapVirtual(int scanCode) {
            return NativeMethods.MapVirtualKey((uint)scanCode, 1);
        }
        private uint MapVirtualLeftRight(int scanCode) {
            return NativeMethods.MapVirtualKey((uint)scanCode, 3);
        }
        private string GetAppServicesKeyName(int keyState, int keyCode) {
            return KeyboardUtils.GetAppServicesKeyName(keyState, keyCode);
        }
        private static bool IsModifierKey(int keyCode) {
            return KeyboardUtils.IsModifierKey(keyCode);
        }

        private string CtrlKeyName {
            get {
                return KeyboardUtils.GetCtrlKeyName();
            }
        }
        private string ShiftKeyName {
            get {
                return KeyboardUtils.GetShiftKeyName();
            }
        }
        private string AltKeyName {
            get {
                return KeyboardUtils.GetAltKeyName();
            }
        }
        private string GetName(int keyState, int keyCode, bool isCtrlKeyDown, bool isShiftKeyDown, bool isAltKeyDown) {
            return KeyboardUtils.GetName(keyState, keyCode, isCtrlKeyDown, isShiftKeyDown, isAltKeyDown);
        }
        /// <summary>
        /// True when bit 31 is set, which in keystroke flags marks a key being released.
        /// </summary>
        protected bool GetTransitionStateFlag() {
            return (_KeyState & KEYSTATE_TransitionStateFlag) == KEYSTATE_TransitionStateFlag;
        }
        /// <summary>
        /// keyString falls back to DisplayName and is replaced by the matched character only when
        /// some char in chars matches this keystroke.
        /// </summary>
        public bool CheckKeyString(char[] chars, out string keyString) {
            keyString = DisplayName;
            char ch;
            bool result = CheckKeyChar(chars, out ch);
            if (result)
                keyString = ch.ToString();
            return result;
        }
        /// <summary>
        /// Returns the first char in array order that matches; with no match or an empty array
        /// keyChar stays (char)0 and the result is false.
        /// </summary>
        public bool CheckKeyChar(char[] chars, out char keyChar) {
            keyChar = (char)0;
            foreach (char ch in chars) {
                if (CheckKeyChar(ch)) {
                    keyChar = ch;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Asks the keyboard layout of the thread owning the process's main window how ch is typed,
        /// then requires both the virtual key and the exact Shift, Ctrl and Alt combination to
        /// agree with this event.
        /// </summary>
        public bool CheckKeyChar(char ch) {
            uint aProcessID;
            IntPtr keyboardLayout = NativeMethods.GetKeyboardLayout((int)NativeMethods.GetWindowThreadProcessId(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, out aProcessID));
            // Without a layout the character cannot be mapped, so it is treated as no match.
            if (keyboardLayout == IntPtr.Zero)
                return false;
            // The low byte of the result is the virtual key and the high byte the shift state,
            // with 1 for Shift, 2 for Ctrl and 4 for Alt.
            uint result = NativeMethods.VkKeyScanEx(ch, keyboardLayout);
            byte VirtCode = (byte)(result & 0xFF);
            // VirtualKey is derived from the scan code rather than from KeyCode, so the comparison
            // follows the physical key.
            if (VirtualKey != VirtCode)
                return false;
            byte ShiftState = (byte)((result & 0xFF00) >> 8);
            bool ShiftIsPressed = false;
            bool CtrlIsPressed = false;
            bool AltIsPressed = false;
            // Example: a high byte of 3 requires Shift and Ctrl down and Alt up; any extra or
            // missing modifier fails the final test.
            ShiftIsPressed = (ShiftState & 1) == 1;
            CtrlIsPressed = (ShiftState & 2) == 2;
            AltIsPressed = (ShiftState & 4) == 4;
            return ShiftKeyDown == ShiftIsPressed && CtrlKeyDown == CtrlIsPressed && AltKeyDown == AltIsPressed;
        }
        public int KeyCode {
            get { return _KeyCode; }
        }
        public int KeyState {
            get { return _KeyState; }
        }
        public int OriginalKeyState {
            // when we hold down a key the PreviousKeyState flag is turned on. 
            get {
                // Clearing bit 30 on a repeated key-down makes it look like a first press; e.g.
                // 0x40000001 becomes 0x00000001, while a state without the bit is returned
                // unchanged.
                if (KeyDownIsRepeated)
                    return KeyState & ~KEYSTATE_PreviousKeyStateFlag;
                else
                    return KeyState;
            }
        }
        public uint VirtualKey {
            get {
                return MapVirtual(ScanCode);
            }
        }
        public uint VirtualKeyLeftRight {
            get {
                return MapVirtualLeftRight(ScanCode);
            }
        }
        public bool RAltPressed {
            get { return _RAltPressed; }
        }
        /// <summary>
        /// Example: a state of 0x001E0001 gives (0x001E0001 &amp; 0x00FF0000) &gt;&gt; 16 = 0x1E,
        /// and RepeatCount for the same state gives 1.
        /// </summary>
        public int ScanCode {
            get {
                return (_KeyState & KEYSTATE_ScanCodeMask) >> 16;
            }
        }
        public int RepeatCount {
            get {
                return _KeyState & KEYSTATE_RepeatCountMask;
            }
        }
        public bool KeyDownIsRepeated {
            get { return GetPreviousKeyState() == PreviousKeyState.Down; }
        }
        public bool ExtendedKey {
            get {
                return (_KeyState & KEYSTATE_ExtendedKeyFlag) == KEYSTATE_ExtendedKeyFlag;
            }
        }
        /// <summary>
        /// Read from the context bit of the key state, unlike Ctrl and Shift, which come from the
        /// modifier snapshot.
        /// </summary>
        public bool AltKeyDown {
            get {
                return (_KeyState & KEYSTATE_ContextCode) == KEYSTATE_ContextCode;
            }
        }
        public bool CtrlKeyDown {
            get { return (_ModifierKeys & Keys.Control) == Keys.Control; }
        }
        public bool ShiftKeyDown {
            get { return (_ModifierKeys & Keys.Shift) == Keys.Shift; }
        }
        public bool NoShiftKeys {
            // An extended-key bit alone makes this false even when no modifier is held.
            get { return !CtrlKeyDown && !ShiftKeyDown && !AltKeyDown && !ExtendedKey; }
        }
        public bool KeyHasSubstance {
            // False only for the key codes listed below; any other code, including 0, gives true.
            get {
                if (((_KeyCode >= 16) && (_KeyCode <= 18)) ||       //  Windows.Forms.Keys.ShiftKey etc
                    ((_KeyCode >= 91) && (_KeyCode <= 93)) ||       //  Windows.Forms.Keys.LWin etc
                    (_KeyCode == 20) ||                             //  Windows.Forms.Keys.CapsLock
                    (_KeyCode == 144) ||                            //  Windows.Forms.Keys.NumLock
                    (_KeyCode == 145) ||                            //  Windows.Forms.Keys.Scroll
                    (_KeyCode == 44)                                //  Windows.Forms.Keys.PrintScreen
                    )
                    return false;
                return true;
            }
        }
        public string DisplayName { get { return GetName(_KeyState, _KeyCode, CtrlKeyDown, ShiftKeyDown, AltKeyDown); } }
        public bool KeyShiftsInputFocus {
            get {
                int tabKey = 9;
                // Tab with Shift still counts, since only Ctrl and Alt are excluded.
                return KeyCode == tabKey && !CtrlKeyDown && !AltKeyDown;
            }
        }
        public bool IsDelete {
            get {
                int deleteKey = 46;
                return KeyCodeIsUnshiftedAndEquals(deleteKey);
            }
        }
        public bool IsBackspace {
            get {
                int backspaceKey = 8;
                return KeyCodeIsUnshiftedAndEquals(backspaceKey);
            }
        }
        public bool IsEnter {
            get {
                int enterKey = 13;
                return KeyCodeIsUnshiftedAndEquals(enterKey);
            }
        }
        public bool IsEscape {
            get {
                int escapeKey = 27;
                return KeyCodeIsUnshiftedAndEquals(escapeKey);
            }
        }
        public bool KeyIsContextMenuTrigger {
            get {
                // Key code 93 is Keys.Apps and counts with any modifiers; 121 is Keys.F10 and
                // counts only with Shift alone.
                if (KeyCode == 93)
                    return true;
                return KeyCode == 121 && (ShiftKeyDown && !CtrlKeyDown && !AltKeyDown);
            }
        }
    }
}
