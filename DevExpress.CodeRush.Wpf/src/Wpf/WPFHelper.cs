using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace DevExpress.CodeRush.Wpf {
	public static partial class WPFHelper {
		[DllImport("user32.dll")]
		static extern bool SetCursorPos(int x, int y);

		/// <summary>Moves the mouse pointer to the point on the screen (in pixels).</summary>
		public static void SetMousePosition(Point screenPoint) {
			SetCursorPos((int)screenPoint.X, (int)screenPoint.Y);
		}

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool SetForegroundWindow(IntPtr hWnd);

		/// <summary>Brings the window that holds the element (a popup's content has a window of its own) to the foreground.</summary>
		public static void SetForegroundWindow(Visual element) {
			HwndSource source = element == null ? null : PresentationSource.FromVisual(element) as HwndSource;
			if (source != null && source.Handle != IntPtr.Zero)
				SetForegroundWindow(source.Handle);
		}
	}
}
