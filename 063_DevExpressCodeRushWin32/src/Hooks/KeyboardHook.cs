namespace DevExpress.CodeRush.Win32.Hooks {
	using System;

	/// <summary>
	/// The hook code of a keyboard notification; HC_ACTION (also None) is a key taken from the queue.
	/// </summary>
	public enum HookCode {
		HC_ACTION = 0,
		None = HC_ACTION
	}

	public delegate void KeyboardHookEventHandler(KeyboardHook hook, KeyboardHookEventArgs e);

	/// <summary>
	/// One key message: the virtual key and the key-state flags of its lParam (repeat count, scan
	/// code, and the transition bit that tells a release). A handler that sets ReturnValue to a
	/// non-zero value keeps the key from the window.
	/// </summary>
	public class KeyboardHookEventArgs : EventArgs {
		public KeyboardHookEventArgs(HookCode code, int keyCode, int keyState) {
			Code = code;
			KeyCode = keyCode;
			KeyState = keyState;
		}
		public HookCode Code { get; private set; }
		public int KeyCode { get; private set; }
		public int KeyState { get; private set; }
		public int ReturnValue { get; set; }
	}

	/// <summary>
	/// The thread's keyboard hook (WH_KEYBOARD): raises Hook for each key message the thread reads.
	/// </summary>
	public class KeyboardHook : WindowsHook {
		const int WH_KEYBOARD = 2;

		public KeyboardHook() : base(WH_KEYBOARD) {
		}

		public event KeyboardHookEventHandler Hook;

		protected override int OnHook(int code, IntPtr wParam, IntPtr lParam) {
			KeyboardHookEventHandler handler = Hook;
			if (handler == null)
				return 0;
			KeyboardHookEventArgs e = new KeyboardHookEventArgs((HookCode)code, wParam.ToInt32(), unchecked((int)lParam.ToInt64()));
			handler(this, e);
			return e.ReturnValue;
		}
	}
}
