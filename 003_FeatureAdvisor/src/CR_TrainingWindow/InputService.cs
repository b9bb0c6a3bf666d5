using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CR_TrainingWindow
{
    /// <summary>
    /// Sends synthetic keystrokes through the Win32 SendInput call.
    /// </summary>
    internal class InputService
    {
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetMessageExtraInfo();

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint SendInput(uint nInputs, Input[] pInputs, int cbSize);

        #region Keyboard

        /// <summary>
        /// Sends a press and then a release of the same key as one batch. cbSize is the size of one
        /// Input element.
        /// </summary>
        public static void SendKeyboardInput(Keys key)
        {
            Input inputShiftDown = GetKeyboardInput(key, KeyEventFlags.KeyDown);
            Input inputShiftUp = GetKeyboardInput(key, KeyEventFlags.KeyUp);
            Input[] inputs = new Input[2] {inputShiftDown, inputShiftUp};


            SendInput(2, inputs, Marshal.SizeOf(inputShiftDown));
        }

        private static Input GetKeyboardInput(Keys key, KeyEventFlags flags)
        {
            Input input = new Input();
            input.Type = (int)InputType.KeyboardInput;
            // The cast keeps only the low 16 bits, so modifier flags in Keys such as Shift are not
            // sent.
            input.KeyboardInput.KeyCode = (Int16)key;
            input.KeyboardInput.KeyEventFlags = (Int32)flags;
            input.KeyboardInput.ExtraInfo = GetMessageExtraInfo();
            return input;
        }

        #endregion

        #region Additional Structures

        [Flags]
        public enum InputType
        {
            KeyboardInput = 1
        }

        [Flags]
        public enum KeyEventFlags
        {
            /// <summary>
            /// Zero means no flag, which SendInput treats as a key press.
            /// </summary>
            KeyDown = 0x00,
            KeyUp = 0x0002
        }

        /// <summary>
        /// Keyboard, mouse and hardware data overlap at one offset, like the union in the Win32
        /// INPUT structure. Only Type says which one applies.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct Input
        {
            [FieldOffset(0)] public Int32 Type;
            [FieldOffset(4)] public KeyboardInput KeyboardInput;
            [FieldOffset(4)] private MouseInput mi;
            [FieldOffset(4)] private HardwareInput hi;
        }

        public struct HardwareInput
        {
            public Int32 UMsg;
            public Int16 WParamL;
            public Int16 WParamH;
        }

        public struct KeyboardInput
        {
            public Int16 KeyCode;
            public Int16 ScanCode;
            public Int32 KeyEventFlags;
            public Int32 Time;
            public IntPtr ExtraInfo;
        }

        public struct MouseInput
        {
            public Int32 Dx;
            public Int32 Dy;
            public Int32 MouseData;
            public Int32 DwFlags;
            public Int32 Time;
            public IntPtr DwExtraInfo;
        }

        #endregion
    }
}
