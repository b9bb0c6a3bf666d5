namespace DevExpress.CodeRush.Win32.Hooks {
	using System;

	/// <summary>
	/// A Windows hook on the calling thread (SetWindowsHookEx), installed by Install and removed
	/// by Uninstall or Dispose. Each notification with a code of zero or more goes to OnHook; a
	/// non-zero value it returns ends the notification there, else the next hook gets it.
	/// </summary>
	public abstract class WindowsHook : IDisposable {
		readonly int _HookType;
		readonly NativeMethods.HookProc _Proc;
		IntPtr _Handle;

		protected WindowsHook(int hookType) {
			_HookType = hookType;
			_Proc = new NativeMethods.HookProc(HookProc);
		}

		public void Install() {
			if (IsInstalled)
				return;
			_Handle = NativeMethods.SetWindowsHookEx(_HookType, _Proc, IntPtr.Zero, NativeMethods.GetCurrentThreadId());
			if (_Handle == IntPtr.Zero)
				throw new System.ComponentModel.Win32Exception();
		}
		public void Uninstall() {
			if (!IsInstalled)
				return;
			NativeMethods.UnhookWindowsHookEx(_Handle);
			_Handle = IntPtr.Zero;
		}
		public void Dispose() {
			Uninstall();
			GC.SuppressFinalize(this);
		}
		~WindowsHook() {
			Uninstall();
		}

		IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam) {
			if (code >= 0) {
				int result = OnHook(code, wParam, lParam);
				if (result != 0)
					return new IntPtr(result);
			}
			return NativeMethods.CallNextHookEx(_Handle, code, wParam, lParam);
		}
		protected abstract int OnHook(int code, IntPtr wParam, IntPtr lParam);

		public bool IsInstalled {
			get { return _Handle != IntPtr.Zero; }
		}
	}
}
