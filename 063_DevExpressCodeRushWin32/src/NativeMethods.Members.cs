using System;
using System.Drawing;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Win32.Structs;

namespace DevExpress.CodeRush.Win32 {
	/// <summary>
	/// The window messages (winuser.h) as the subclassed edit pane compares them with a message's number, and the
	/// invalidation of a client rectangle given as a GDI+ one.
	/// </summary>
	public static partial class NativeMethods {
		/// <summary>The module of the running program (null) or of a loaded library, for a global hook.</summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr GetModuleHandle(string lpModuleName);

		public const int WM_SIZE = (int)WindowMessage.WM_SIZE;
		public const int WM_PAINT = 0x000F;
		public const int WM_SETCURSOR = (int)WindowMessage.WM_SETCURSOR;
		public const int WM_NCDESTROY = (int)WindowMessage.WM_NCDESTROY;
		public const int WM_HSCROLL = 0x0114;
		public const int WM_VSCROLL = 0x0115;
		public const int WM_MOUSEMOVE = (int)WindowMessage.WM_MOUSEMOVE;
		public const int WM_LBUTTONDOWN = (int)WindowMessage.WM_LBUTTONDOWN;
		public const int WM_RBUTTONDOWN = 0x0204;
		public const int WM_MOUSEHOVER = 0x02A1;
		public const int WM_MOUSELEAVE = (int)WindowMessage.WM_MOUSELEAVE;

		public static bool InvalidateRect(HWND window, Rectangle rect, bool erase) {
			return InvalidateRect(window, new RECT(rect), erase);
		}
	}
}
