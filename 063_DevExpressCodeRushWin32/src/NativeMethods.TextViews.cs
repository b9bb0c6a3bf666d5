namespace DevExpress.CodeRush.Win32 {
	using System;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Windows.Forms;
	using DevExpress.CodeRush.Win32.Structs;

	/// <summary>
	/// GetWindow relations (winuser.h GW_*), under the names the callers use.
	/// </summary>
	public enum WindowRelationship : uint {
		GW_HWNDNEXT = 2,
		Next = GW_HWNDNEXT,
		NextSibling = GW_HWNDNEXT,
		Below = GW_HWNDNEXT,
		Owner = 4,
		GW_CHILD = 5,
		Child = GW_CHILD,
		FirstChild = GW_CHILD
	}

	/// <summary>
	/// GetWindowLong field offsets (winuser.h GWL_*).
	/// </summary>
	public enum WindowFieldOffset {
		HwndParent = -8,
		GWL_STYLE = -16,
		Style = GWL_STYLE
	}

	/// <summary>
	/// RedrawWindow flags (winuser.h RDW_*).
	/// </summary>
	[Flags]
	public enum RedrawWindowFlags : uint {
		Invalidate = 0x0001,
		UpdateNow = 0x0100
	}

	/// <summary>
	/// TrackPopupMenuEx flags (winuser.h TPM_*).
	/// </summary>
	[Flags]
	public enum TrackPopupMenuConstants : uint {
		Vertical = 0x0040,
		ReturnCommand = 0x0100
	}

	/// <summary>
	/// The request of TrackMouseEvent (winuser.h): once armed for a window, it posts WM_MOUSEHOVER
	/// when the mouse rests over it and WM_MOUSELEAVE when the mouse leaves it, one of each per
	/// call.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct TRACKMOUSEEVENT {
		const uint TME_HOVER = 0x0001;
		const uint TME_LEAVE = 0x0002;
		const uint HOVER_DEFAULT = 0xFFFFFFFF;
		public int cbSize;
		public uint dwFlags;
		public IntPtr hwndTrack;
		public uint dwHoverTime;

		/// <summary>
		/// Asks for both the hover and the leave message, after the system's hover time.
		/// </summary>
		public void Initialize() {
			cbSize = Marshal.SizeOf(typeof(TRACKMOUSEEVENT));
			dwFlags = TME_HOVER | TME_LEAVE;
			dwHoverTime = HOVER_DEFAULT;
		}
		public HWND Window {
			get { return new HWND(hwndTrack); }
			set { hwndTrack = value.Handle; }
		}
	}

	/// <summary>
	/// The measures of a font selected into a device context (wingdi.h TEXTMETRICW).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct TEXTMETRIC {
		public int tmHeight;
		public int tmAscent;
		public int tmDescent;
		public int tmInternalLeading;
		public int tmExternalLeading;
		public int tmAveCharWidth;
		public int tmMaxCharWidth;
		public int tmWeight;
		public int tmOverhang;
		public int tmDigitizedAspectX;
		public int tmDigitizedAspectY;
		public char tmFirstChar;
		public char tmLastChar;
		public char tmDefaultChar;
		public char tmBreakChar;
		public byte tmItalic;
		public byte tmUnderlined;
		public byte tmStruckOut;
		public byte tmPitchAndFamily;
		public byte tmCharSet;
	}

	/// <summary>
	/// The halves of a message parameter: the low and the high word, each a signed 16-bit value
	/// (client coordinates and wheel deltas may be negative).
	/// </summary>
	public static class Logic {
		public static int LO(int value) {
			return (short)(value & 0xFFFF);
		}
		public static int HI(int value) {
			return (short)((value >> 16) & 0xFFFF);
		}
	}

	/// <summary>
	/// The calls of the subclassed editor windows (076): painting regions, carets, focus, window
	/// relations, mouse tracking, menus and font measures.
	/// </summary>
	public static partial class NativeMethods {
		const int MK_LBUTTON = 0x0001;
		const int MK_RBUTTON = 0x0002;
		const int MK_MBUTTON = 0x0010;
		const int MK_XBUTTON1 = 0x0020;
		const int MK_XBUTTON2 = 0x0040;

		[DllImport("user32.dll")]
		public static extern IntPtr GetParent(IntPtr hWnd);
		[DllImport("user32.dll")]
		public static extern IntPtr GetTopWindow(IntPtr hWnd);
		[DllImport("user32.dll", EntryPoint = "GetWindow")]
		static extern IntPtr GetWindowCore(IntPtr hWnd, uint uCmd);
		[DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
		static extern int GetWindowLongCore(IntPtr hWnd, int nIndex);
		[DllImport("user32.dll", EntryPoint = "GetWindowTextLengthW")]
		public static extern int GetWindowTextLength(IntPtr hWnd);
		[DllImport("user32.dll", EntryPoint = "GetWindowTextW", CharSet = CharSet.Unicode)]
		public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
		[DllImport("user32.dll", EntryPoint = "GetWindowRect")]
		static extern bool GetWindowRectOf(IntPtr hWnd, out RECT rect);
		[DllImport("user32.dll", EntryPoint = "SubtractRect")]
		static extern bool SubtractRectCore(out RECT lprcDst, ref RECT lprcSrc1, ref RECT lprcSrc2);
		[DllImport("user32.dll")]
		public static extern bool IsRectEmpty(ref RECT lprc);
		[DllImport("user32.dll", EntryPoint = "GetUpdateRgn")]
		static extern int GetUpdateRgnCore(IntPtr hWnd, IntPtr hRgn, bool bErase);
		[DllImport("user32.dll", EntryPoint = "ValidateRgn")]
		static extern bool ValidateRgnCore(IntPtr hWnd, IntPtr hRgn);
		[DllImport("user32.dll", EntryPoint = "InvalidateRect")]
		static extern bool InvalidateRectCore(IntPtr hWnd, ref RECT lpRect, bool bErase);
		[DllImport("user32.dll", EntryPoint = "RedrawWindow")]
		static extern bool RedrawWindowCore(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags);
		[DllImport("user32.dll", EntryPoint = "RedrawWindow")]
		static extern bool RedrawWindowCore(IntPtr hWnd, ref RECT lprcUpdate, IntPtr hrgnUpdate, uint flags);
		[DllImport("user32.dll", EntryPoint = "GetFocus")]
		static extern IntPtr GetFocusCore();
		[DllImport("user32.dll")]
		public static extern IntPtr SetFocus(IntPtr hWnd);
		[DllImport("user32.dll")]
		public static extern IntPtr SetCursor(IntPtr hCursor);
		[DllImport("user32.dll", EntryPoint = "GetDC")]
		static extern IntPtr GetDCCore(IntPtr hWnd);
		[DllImport("user32.dll", EntryPoint = "ReleaseDC")]
		static extern int ReleaseDCCore(IntPtr hWnd, IntPtr hDC);
		[DllImport("user32.dll")]
		public static extern bool TrackMouseEvent(ref TRACKMOUSEEVENT lpEventTrack);
		[DllImport("user32.dll", EntryPoint = "TrackPopupMenuEx")]
		static extern int TrackPopupMenuExCore(IntPtr hmenu, uint fuFlags, int x, int y, IntPtr hwnd, IntPtr lptpm);
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern uint RegisterWindowMessage(string lpString);
		[DllImport("gdi32.dll")]
		public static extern int SelectClipRgn(IntPtr hdc, IntPtr hrgn);
		[DllImport("gdi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool GetTextMetrics(IntPtr hdc, out TEXTMETRIC lptm);
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
		public static extern int GetLocaleInfo(uint locale, uint lcType, StringBuilder lpLCData, int cchData);
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
		public static extern int MultiByteToWideChar(uint codePage, uint dwFlags, byte[] lpMultiByteStr, int cbMultiByte, StringBuilder lpWideCharStr, int cchWideChar);

		/// <summary>
		/// The window's title or text.
		/// </summary>
		public static string GetWindowText(IntPtr hWnd) {
			int length = GetWindowTextLength(hWnd);
			if (length <= 0)
				return string.Empty;
			StringBuilder text = new StringBuilder(length + 1);
			int copied = GetWindowText(hWnd, text, text.Capacity);
			return text.ToString(0, Math.Min(copied, text.Length));
		}
		public static HWND GetWindow(HWND window, WindowRelationship relationship) {
			return new HWND(GetWindowCore(window.Handle, (uint)relationship));
		}
		public static int GetWindowLong(HWND window, WindowFieldOffset offset) {
			return GetWindowLongCore(window.Handle, (int)offset);
		}
		public static RECT GetWindowRect(HWND window) {
			RECT rect;
			if (!GetWindowRectOf(window.Handle, out rect))
				return new RECT();
			return rect;
		}
		public static bool GetWindowRect(HWND window, ref RECT rect) {
			return GetWindowRectOf(window.Handle, out rect);
		}
		/// <summary>
		/// The first rectangle less the second where that leaves a rectangle (the second covers a
		/// whole side of the first); else the first, unchanged.
		/// </summary>
		public static RECT SubtractRect(RECT source, RECT subtracted) {
			RECT result;
			if (!SubtractRectCore(out result, ref source, ref subtracted))
				return new RECT();
			return result;
		}
		/// <summary>
		/// A new region holding what of the window is waiting to be painted; the caller deletes it.
		/// </summary>
		public static HRGN GetUpdateRgn(IWin32Window window) {
			HRGN region = HRGN.CreateEmpty();
			GetUpdateRgnCore(HandleOf(window), region, false);
			return region;
		}
		/// <summary>
		/// Marks the region of the window as painted, so the window's own paint leaves it alone.
		/// </summary>
		public static bool ValidateRgn(IWin32Window window, HRGN region) {
			return ValidateRgnCore(HandleOf(window), region);
		}
		public static bool InvalidateRect(HWND window, RECT rect, bool erase) {
			return InvalidateRectCore(window.Handle, ref rect, erase);
		}
		public static bool RedrawWindow(IntPtr hWnd, IntPtr updateRect, IntPtr updateRegion, RedrawWindowFlags flags) {
			return RedrawWindowCore(hWnd, updateRect, updateRegion, (uint)flags);
		}
		public static bool RedrawWindow(IWin32Window window, RedrawWindowFlags flags) {
			return RedrawWindowCore(HandleOf(window), IntPtr.Zero, IntPtr.Zero, (uint)flags);
		}
		public static bool RedrawWindow(HWND window, RECT rect, RedrawWindowFlags flags) {
			return RedrawWindowCore(window.Handle, ref rect, IntPtr.Zero, (uint)flags);
		}
		public static HRGN CreateRectRgn(RECT rect) {
			return new HRGN(CreateRectRgn(rect.Left, rect.Top, rect.Right, rect.Bottom));
		}
		/// <summary>
		/// The window that has the keyboard focus on this thread; empty when none has.
		/// </summary>
		public static HWND GetFocus() {
			return new HWND(GetFocusCore());
		}
		/// <summary>
		/// The device context of the window's client area; give it back with ReleaseDC.
		/// </summary>
		public static HDC GetDC(HWND window) {
			return (HDC)GetDCCore(window.Handle);
		}
		public static int ReleaseDC(HWND window, HDC hdc) {
			return ReleaseDCCore(window.Handle, hdc);
		}
		public static System.Drawing.Point ClientToScreen(IWin32Window window, System.Drawing.Point point) {
			return (System.Drawing.Point)ClientToScreen(window, (POINT)point);
		}
		public static System.Drawing.Point ScreenToClient(IWin32Window window, System.Drawing.Point point) {
			return (System.Drawing.Point)ScreenToClient(window, (POINT)point);
		}
		public static bool ShowCaret(IWin32Window window) {
			return ShowCaret(HandleOf(window));
		}
		public static bool HideCaret(IWin32Window window) {
			return HideCaret(HandleOf(window));
		}
		/// <summary>
		/// Shows the menu at the screen point, owned by the window; with ReturnCommand, the id of the
		/// chosen item (0 when none was chosen).
		/// </summary>
		public static int TrackPopupMenuEx(IntPtr menu, TrackPopupMenuConstants flags, int x, int y, IWin32Window owner) {
			return TrackPopupMenuExCore(menu, (uint)flags, x, y, HandleOf(owner), IntPtr.Zero);
		}
		/// <summary>
		/// The locale of a language and sort order (winnt.h MAKELCID).
		/// </summary>
		public static uint MAKELCID(ushort languageId, ushort sortId) {
			return ((uint)sortId << 16) | languageId;
		}
		/// <summary>
		/// The mouse buttons held down, from the key state of a mouse message's wParam (MK_*).
		/// </summary>
		public static MouseButtons TranslateMouseButtons(IntPtr wParam) {
			int keys = wParam.ToInt32() & 0xFFFF;
			MouseButtons buttons = MouseButtons.None;
			if ((keys & MK_LBUTTON) != 0)
				buttons |= MouseButtons.Left;
			if ((keys & MK_RBUTTON) != 0)
				buttons |= MouseButtons.Right;
			if ((keys & MK_MBUTTON) != 0)
				buttons |= MouseButtons.Middle;
			if ((keys & MK_XBUTTON1) != 0)
				buttons |= MouseButtons.XButton1;
			if ((keys & MK_XBUTTON2) != 0)
				buttons |= MouseButtons.XButton2;
			return buttons;
		}
	}
}
