using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Win32 {
	/// <summary>
	/// The desktop window: the owner of windows that belong to no window of the IDE.
	/// </summary>
	public static partial class NativeMethods {
		[DllImport("user32.dll", EntryPoint = "GetDesktopWindow")]
		static extern IntPtr GetDesktopWindowCore();

		public static HWND GetDesktopWindow() {
			return new HWND(GetDesktopWindowCore());
		}
	}
}
