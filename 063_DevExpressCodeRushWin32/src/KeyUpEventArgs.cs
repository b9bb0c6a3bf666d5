/*
 * Passes a key code and key state to BaseKeyEventArgs and adds no members of its own.
 */
using System;

namespace DevExpress.CodeRush.Win32 {
	public class KeyUpEventArgs : BaseKeyEventArgs {
		public KeyUpEventArgs(Int32 keyCode, Int32 keyState) : base(keyCode, keyState) {
		}

	}
}
