namespace DevExpress.CodeRush.Win32 {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Device contexts of a whole window and memory device contexts with their bitmaps.
	/// </summary>
	public static partial class NativeMethods {
		[DllImport("user32.dll", EntryPoint = "GetWindowDC")]
		static extern IntPtr GetWindowDCCore(IntPtr hWnd);
		[DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
		static extern IntPtr CreateCompatibleDCCore(IntPtr hdc);
		[DllImport("gdi32.dll", EntryPoint = "CreateCompatibleBitmap")]
		static extern IntPtr CreateCompatibleBitmapCore(IntPtr hdc, int width, int height);
		[DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
		static extern bool DeleteDCCore(IntPtr hdc);

		/// <summary>
		/// The device context of the whole window, frame included; give it back with ReleaseDC.
		/// </summary>
		public static HDC GetWindowDC(HWND window) {
			return (HDC)GetWindowDCCore(window.Handle);
		}
		/// <summary>A memory device context like hdc; delete it with DeleteDC.</summary>
		public static HDC CreateCompatibleDC(HDC hdc) {
			return (HDC)CreateCompatibleDCCore(hdc);
		}
		/// <summary>A bitmap of the size that fits hdc; delete it with DeleteObject.</summary>
		public static IntPtr CreateCompatibleBitmap(HDC hdc, int width, int height) {
			return CreateCompatibleBitmapCore(hdc, width, height);
		}
		public static bool DeleteDC(HDC hdc) {
			return DeleteDCCore(hdc);
		}
	}
}
