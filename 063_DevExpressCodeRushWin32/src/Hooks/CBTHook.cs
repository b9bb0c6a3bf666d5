namespace DevExpress.CodeRush.Win32.Hooks {
	using System;

	/// <summary>
	/// The window notifications of a CBT hook (HCBT_* codes); for each of these WParam is the window.
	/// </summary>
	public enum CBTHookCode {
		CreateWindow = 3,
		DestroyWindow = 4,
		ActivateWindow = 5,
		SetFocus = 9
	}

	public delegate void CBTHookEventHandler(CBTHook hook, CBTHookEventArgs e);

	public class CBTHookEventArgs : EventArgs {
		public CBTHookEventArgs(CBTHookCode code, IntPtr wParam, IntPtr lParam) {
			Code = code;
			WParam = wParam;
			LParam = lParam;
		}
		public CBTHookCode Code { get; private set; }
		public IntPtr WParam { get; private set; }
		public IntPtr LParam { get; private set; }
		/// <summary>
		/// A non-zero value prevents the operation (for example the activation).
		/// </summary>
		public int ReturnValue { get; set; }
	}

	/// <summary>
	/// The thread's CBT hook (WH_CBT): raises Hook as the thread's windows are created, destroyed,
	/// activated and focused.
	/// </summary>
	public class CBTHook : WindowsHook {
		const int WH_CBT = 5;

		public CBTHook() : base(WH_CBT) {
		}

		public event CBTHookEventHandler Hook;

		protected override int OnHook(int code, IntPtr wParam, IntPtr lParam) {
			CBTHookEventHandler handler = Hook;
			if (handler == null)
				return 0;
			CBTHookEventArgs e = new CBTHookEventArgs((CBTHookCode)code, wParam, lParam);
			handler(this, e);
			return e.ReturnValue;
		}
	}
}
