using System;
using System.Runtime.InteropServices;

namespace DevExpress.XamlTools.Common {
	/// <summary>
	/// The Win32 user32 calls the reader makes: the screen's device context and the clipboard's metafile.
	/// </summary>
	internal static class User32Wrapper {
		public enum StandardClipboardFormats : uint { CF_METAFILEPICT = 3, CF_ENHMETAFILE = 14 }

		[DllImport("user32")]
		public static extern IntPtr GetDC(IntPtr hWnd);
		[DllImport("user32")]
		public static extern Int32 ReleaseDC(IntPtr hWnd, IntPtr hDC);
		[DllImport("user32", SetLastError = true)]
		public static extern bool OpenClipboard(IntPtr hWndNewOwner);
		[DllImport("user32")]
		public static extern bool CloseClipboard();
		[DllImport("user32", SetLastError = true)]
		public static extern IntPtr GetClipboardData(UInt32 uFormat);
		[DllImport("user32")]
		public static extern Int32 IsClipboardFormatAvailable(UInt32 format);
	}
}
