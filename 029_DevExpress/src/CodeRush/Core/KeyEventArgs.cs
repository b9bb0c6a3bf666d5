/*
 * Defines separate key-down and key-up argument types that pass their key code and key state
 * unchanged to BaseKeyEventArgs, with internal constructors that only this assembly can call.
 */
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core {
    public class KeyDownEventArgs : BaseKeyEventArgs {
        internal KeyDownEventArgs(int keyCode, int keyState) : base(keyCode, keyState) {
             
        }
    }
    public class KeyUpEventArgs : BaseKeyEventArgs {
        internal KeyUpEventArgs(int keyCode, int keyState) : base(keyCode, keyState) {
             
        }
    }
}
