namespace DevExpress.CodeRush.Win32.Hooks {
	using System;
	using System.Runtime.InteropServices;
	using DevExpress.CodeRush.Win32.Structs;

	public delegate void WindowsHookEventHandler<T>(WindowsHook<T> hook, T e) where T : EventArgs;

	/// <summary>
	/// A Windows hook (SetWindowsHookEx) whose notifications reach the Hook event as T. A global hook (the low-level
	/// kinds) watches every thread of the desktop, any other one the calling thread. A handler's return value other
	/// than zero ends the notification there, else the next hook gets it.
	/// </summary>
	public abstract class WindowsHook<T> : IDisposable where T : EventArgs {
		readonly NativeMethods.HookProc _Proc;
		IntPtr _Handle;

		protected WindowsHook(int hookType, bool global) {
			_Proc = new NativeMethods.HookProc(HookProc);
			IntPtr module = global ? NativeMethods.GetModuleHandle(null) : IntPtr.Zero;
			_Handle = NativeMethods.SetWindowsHookEx(hookType, _Proc, module, global ? 0 : NativeMethods.GetCurrentThreadId());
			if (_Handle == IntPtr.Zero)
				throw new System.ComponentModel.Win32Exception();
		}

		public event WindowsHookEventHandler<T> Hook;

		protected abstract T CreateEventArgs(int code, IntPtr wParam, IntPtr lParam);
		protected abstract int GetReturnValue(T e);

		IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam) {
			WindowsHookEventHandler<T> handler = Hook;
			if (code >= 0 && handler != null) {
				T e = CreateEventArgs(code, wParam, lParam);
				handler(this, e);
				int result = GetReturnValue(e);
				if (result != 0)
					return new IntPtr(result);
			}
			return NativeMethods.CallNextHookEx(_Handle, code, wParam, lParam);
		}

		public void Dispose() {
			if (_Handle != IntPtr.Zero) {
				NativeMethods.UnhookWindowsHookEx(_Handle);
				_Handle = IntPtr.Zero;
			}
			GC.SuppressFinalize(this);
		}
		~WindowsHook() {
			if (_Handle != IntPtr.Zero)
				NativeMethods.UnhookWindowsHookEx(_Handle);
		}
	}

	/// <summary>
	/// One low-level mouse notification: the mouse message and its record (point, wheel delta in mouseData's high
	/// word, extra info). A handler that sets ReturnValue to a non-zero value keeps the message from the windows.
	/// </summary>
	public class MouseHookEventArgs : EventArgs {
		public MouseHookEventArgs(int message, MSLLHOOKSTRUCT hookStruct) {
			Message = message;
			HookStruct = hookStruct;
		}
		public int Message { get; private set; }
		public MSLLHOOKSTRUCT HookStruct { get; private set; }
		public int ReturnValue { get; set; }
	}

	/// <summary>
	/// The desktop's low-level mouse hook (WH_MOUSE_LL): raises Hook for each mouse message of any window.
	/// </summary>
	public class MouseHook : WindowsHook<MouseHookEventArgs> {
		const int WH_MOUSE_LL = 14;

		public MouseHook(bool global) : base(WH_MOUSE_LL, global) {
		}

		protected override MouseHookEventArgs CreateEventArgs(int code, IntPtr wParam, IntPtr lParam) {
			return new MouseHookEventArgs(wParam.ToInt32(), (MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(MSLLHOOKSTRUCT)));
		}
		protected override int GetReturnValue(MouseHookEventArgs e) {
			return e.ReturnValue;
		}
	}
}
