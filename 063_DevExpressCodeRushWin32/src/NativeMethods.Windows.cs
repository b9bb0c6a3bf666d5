namespace DevExpress.CodeRush.Win32 {
	using System;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using DevExpress.CodeRush.Win32.Structs;

	/// <summary>
	/// Window styles (winuser.h WS_*) the helper windows are created with.
	/// </summary>
	[Flags]
	public enum WindowStyles : uint {
		/// <summary>
		/// The style bit of a vertical scroll bar (SBS_VERT).
		/// </summary>
		SBS_VERT = 0x00000001,
		WS_POPUP = 0x80000000
	}

	/// <summary>
	/// Extended window styles (winuser.h WS_EX_*).
	/// </summary>
	[Flags]
	public enum WindowExStyles : uint {
		WS_EX_LAYERED = 0x00080000,
		WS_EX_NOACTIVATE = 0x08000000
	}

	/// <summary>
	/// SetWindowPos flags (winuser.h SWP_*). NoDefault keeps the size and does not activate the
	/// window, leaving only its place in the z-order (and position) to change.
	/// </summary>
	[Flags]
	public enum WindowPosFlags : uint {
		SWP_NOSIZE = 0x0001,
		SWP_NOMOVE = 0x0002,
		SWP_NOZORDER = 0x0004,
		SWP_NOACTIVATE = 0x0010,
		SWP_SHOWWINDOW = 0x0040,
		NoDefault = SWP_NOSIZE | SWP_NOACTIVATE,
		// The same flags under another release's names, and the rest that its callers pass.
		NoSize = SWP_NOSIZE,
		NoMove = SWP_NOMOVE,
		NoZOrder = SWP_NOZORDER,
		NoActivate = SWP_NOACTIVATE,
		FrameChanged = 0x0020,
		ShowWindow = SWP_SHOWWINDOW,
		HideWindow = 0x0080,
		NoOwnerZOrder = 0x0200
	}

	/// <summary>
	/// Answers to window messages (winuser.h).
	/// </summary>
	public enum WindowMessageParam {
		MouseActivateNoActivateAndEat = 4
	}

	/// <summary>
	/// Special window handles SetWindowPos takes as the window to insert after.
	/// </summary>
	public static class Constants {
		public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
		public static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
	}

	public static partial class NativeMethods {
		const int SRCCOPY = 0x00CC0020;

		[DllImport("user32.dll", EntryPoint = "SetWindowPos")]
		static extern bool SetWindowPosCore(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);
		[DllImport("user32.dll", EntryPoint = "GetWindowRect")]
		static extern bool GetWindowRectCore(IntPtr hWnd, out RECT rect);
		[DllImport("user32.dll", EntryPoint = "GetClientRect")]
		static extern bool GetClientRectCore(IntPtr hWnd, out RECT rect);
		[DllImport("user32.dll", EntryPoint = "ClientToScreen")]
		static extern bool ClientToScreenCore(IntPtr hWnd, ref POINT point);
		[DllImport("user32.dll", EntryPoint = "ScreenToClient")]
		static extern bool ScreenToClientCore(IntPtr hWnd, ref POINT point);
		[DllImport("user32.dll")]
		public static extern IntPtr GetForegroundWindow();
		[DllImport("user32.dll", EntryPoint = "SetClipboardViewer")]
		static extern IntPtr SetClipboardViewerCore(IntPtr hWndNewViewer);
		[DllImport("user32.dll", EntryPoint = "ChangeClipboardChain")]
		static extern bool ChangeClipboardChainCore(IntPtr hWndRemove, IntPtr hWndNewNext);
		[DllImport("gdi32.dll", EntryPoint = "BitBlt")]
		static extern bool BitBltCore(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rop);

		static IntPtr HandleOf(IWin32Window window) {
			return window == null ? IntPtr.Zero : window.Handle;
		}
		public static bool SetWindowPos(IWin32Window window, IntPtr insertAfter, int x, int y, int width, int height, WindowPosFlags flags) {
			return SetWindowPosCore(HandleOf(window), insertAfter, x, y, width, height, (uint)flags);
		}
		public static bool GetWindowRect(IWin32Window window, ref RECT rect) {
			return GetWindowRectCore(HandleOf(window), out rect);
		}
		/// <summary>
		/// The window's bounds on the screen; an empty RECT when they can't be had.
		/// </summary>
		public static RECT GetWindowRect(IWin32Window window) {
			RECT rect = new RECT();
			GetWindowRect(window, ref rect);
			return rect;
		}
		public static RECT GetClientRect(IWin32Window window) {
			RECT rect;
			if (!GetClientRectCore(HandleOf(window), out rect))
				return new RECT();
			return rect;
		}
		public static POINT ScreenToClient(IWin32Window window, POINT point) {
			ScreenToClientCore(HandleOf(window), ref point);
			return point;
		}
		public static POINT ClientToScreen(IWin32Window window, POINT point) {
			ClientToScreenCore(HandleOf(window), ref point);
			return point;
		}
		/// <summary>
		/// Adds the window to the clipboard viewer chain; the next viewer in the chain, which the
		/// window must pass the clipboard messages on to.
		/// </summary>
		public static IntPtr SetClipboardViewer(IWin32Window window) {
			return SetClipboardViewerCore(HandleOf(window));
		}
		public static bool ChangeClipboardChain(IWin32Window window, IWin32Window next) {
			return ChangeClipboardChainCore(HandleOf(window), HandleOf(next));
		}
		/// <summary>
		/// Copies width x height pixels from source (from xSrc, ySrc) to destination (at x, y).
		/// </summary>
		public static bool BitBlt(HDC destination, int x, int y, int width, int height, HDC source, int xSrc, int ySrc) {
			return BitBltCore(destination, x, y, width, height, source, xSrc, ySrc, SRCCOPY);
		}
	}
}
