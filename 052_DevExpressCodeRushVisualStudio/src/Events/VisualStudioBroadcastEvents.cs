using System;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.VisualStudio.Events {
	/// <summary>
	/// The IDE's broadcast messages as events: the IDE's application activated or deactivated (WM_ACTIVATEAPP), while
	/// started; and whether the IDE shows a modal window.
	/// </summary>
	public class VisualStudioBroadcastEvents : IVsBroadcastMessageEvents {
		const uint WM_ACTIVATEAPP = 0x001C;
		IVsShell shell;
		uint cookie;

		public event EventHandler VisualStudioActivated;
		public event EventHandler VisualStudioDeactivated;

		public void Start(IVsServices vsServices) {
			shell = vsServices?.VsShell;
			if (shell == null || shell.AdviseBroadcastMessages(this, out cookie) < 0)
				cookie = 0;
		}
		public void Stop() {
			if (shell != null && cookie != 0)
				shell.UnadviseBroadcastMessages(cookie);
			cookie = 0;
			shell = null;
		}

		public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam) {
			if (msg != WM_ACTIVATEAPP)
				return 0;
			try {
				if (wParam != IntPtr.Zero)
					VisualStudioActivated?.Invoke(this, EventArgs.Empty);
				else
					VisualStudioDeactivated?.Invoke(this, EventArgs.Empty);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
			return 0;
		}

		/// <summary>True while the IDE shows a modal window (read from the shell each time).</summary>
		public bool IsModal {
			get {
				object value;
				if (shell == null || shell.GetProperty((int)__VSSPROPID4.VSSPROPID_IsModal, out value) < 0)
					return false;
				return value is bool && (bool)value;
			}
		}
	}
}
