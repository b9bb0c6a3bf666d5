using System;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Win32 {
	/// <summary>
	/// A window handle; it can own a dialog.
	/// </summary>
	public struct HWND : IWin32Window {
		readonly IntPtr _Handle;
		public HWND(IntPtr handle) {
			_Handle = handle;
		}
		public HWND(int handle) : this(new IntPtr(handle)) {
		}
		public IntPtr Handle {
			get { return _Handle; }
		}
	}
}
