namespace DevExpress.CodeRush.Win32 {
	using System;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Windows.Forms;

	/// <summary>
	/// The user32, kernel32, gdi32 and OLE calls of the keyboard, hook, timer, clipboard, caret,
	/// window and region helpers, used by this part and the core.
	/// </summary>
	public static partial class NativeMethods {
		const string User32 = "user32.dll";
		const string Kernel32 = "kernel32.dll";
		const string Gdi32 = "gdi32.dll";
		const string OleAcc = "oleacc.dll";
		const string OleAut32 = "oleaut32.dll";

		public const int S_OK = 0;
		/// <summary>
		/// MapVirtualKey: scan code to virtual key, without and with left/right distinction.
		/// </summary>
		public const uint MAPVK_VSC_TO_VK = 1;
		public const uint MAPVK_VSC_TO_VK_EX = 3;
		/// <summary>
		/// The WinEvents the hook monitor listens to, and the flag that delivers them on the
		/// hooking thread's message loop.
		/// </summary>
		public const uint EVENT_OBJECT_SHOW = 0x8002;
		public const uint EVENT_OBJECT_HIDE = 0x8003;
		public const uint EVENT_OBJECT_FOCUS = 0x8005;
		public const uint WINEVENT_OUTOFCONTEXT = 0;

		/// <summary>
		/// Parent handle that makes a window message-only.
		/// </summary>
		public static readonly IntPtr HWND_MESSAGE = new IntPtr(NativeConstants.HWND_MESSAGE);

		/// <summary>
		/// The clipboard calls, replaceable where the native clipboard is not to be used.
		/// </summary>
		public static INativeMethodsService Service = new NativeMethodsService();

		[DllImport(User32)]
		public static extern short GetAsyncKeyState(uint vKey);
		[DllImport(User32)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetKeyboardState(byte[] lpKeyState);
		[DllImport(User32)]
		public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
		[DllImport(User32)]
		public static extern uint MapVirtualKey(uint uCode, uint uMapType);
		[DllImport(User32)]
		public static extern IntPtr GetKeyboardLayout(int idThread);
		[DllImport(User32)]
		public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
		[DllImport(User32, CharSet = CharSet.Unicode)]
		public static extern ushort VkKeyScanEx(char ch, IntPtr dwhkl);
		[DllImport(User32, CharSet = CharSet.Unicode)]
		public static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, StringBuilder pwszBuff, int cchBuff, uint wFlags);
		[DllImport(User32, CharSet = CharSet.Unicode)]
		public static extern int GetKeyNameText(int lParam, StringBuilder lpString, int cchSize);
		[DllImport(Kernel32)]
		public static extern uint GetCurrentThreadId();
		[DllImport(User32)]
		public static extern IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmodWinEventProc, WinEventProc lpfnWinEventProc, uint idProcess, uint idThread, uint dwFlags);
		[DllImport(User32)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool UnhookWinEvent(IntPtr hWinEventHook);
		[DllImport(OleAcc)]
		public static extern int AccessibleObjectFromWindow(IntPtr hwnd, uint dwObjectID, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppvObject);
		[DllImport(OleAcc)]
		public static extern int AccessibleObjectFromEvent(IntPtr hwnd, uint dwObjectID, uint dwChildID, out Interfaces.IAccessible ppacc, [MarshalAs(UnmanagedType.Struct)] out object pvarChild);
		[DllImport(User32)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool IsWindowVisible(IntPtr hWnd);
		[DllImport(User32)]
		public static extern IntPtr WindowFromPoint(System.Drawing.Point point);
		[DllImport(User32)]
		public static extern uint GetSysColor(int nIndex);
		[DllImport(User32, EntryPoint = "ShowCaret")]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool ShowCaret(IntPtr hWnd);
		[DllImport(User32, EntryPoint = "HideCaret")]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool HideCaret(IntPtr hWnd);
		[DllImport(User32, EntryPoint = "GetClassNameW", CharSet = CharSet.Unicode)]
		static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
		[DllImport(Kernel32, EntryPoint = "GetLongPathNameW", CharSet = CharSet.Unicode)]
		static extern uint GetLongPathName(string lpszShortPath, StringBuilder lpszLongPath, uint cchBuffer);
		[DllImport(User32)]
		static extern void mouse_event(uint dwFlags, int dx, int dy, int dwData, IntPtr dwExtraInfo);
		[DllImport(User32)]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool SetKeyboardState(byte[] lpKeyState);
		[DllImport(OleAut32, PreserveSig = false)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		static extern object OleLoadPictureFile([MarshalAs(UnmanagedType.Struct)] object varFileName);
		public delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);
		[DllImport(User32, SetLastError = true)]
		public static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);
		[DllImport(User32)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool UnhookWindowsHookEx(IntPtr hhk);
		[DllImport(User32)]
		public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
		[DllImport(User32)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
		public static bool PostMessage(IntPtr hWnd, WindowMessage msg, IntPtr wParam, IntPtr lParam) {
			return PostMessage(hWnd, (uint)msg, wParam, lParam);
		}
		[DllImport(User32)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
		public static IntPtr SendMessage(IntPtr hWnd, WindowMessage msg, IntPtr wParam, IntPtr lParam) {
			return SendMessage(hWnd, (uint)msg, wParam, lParam);
		}
		[DllImport(User32)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool IsWindow(IntPtr hWnd);
		[DllImport(User32)]
		public static extern uint SetTimer(IntPtr hWnd, uint nIDEvent, uint uElapse, IntPtr lpTimerFunc);
		[DllImport(User32)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool KillTimer(IntPtr hWnd, uint uIDEvent);
		[DllImport(User32, EntryPoint = "AddClipboardFormatListener")]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool AddClipboardFormatListener(IntPtr hwnd);
		[DllImport(User32, EntryPoint = "RemoveClipboardFormatListener")]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool RemoveClipboardFormatListener(IntPtr hwnd);

		[DllImport(Gdi32)]
		static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);
		[DllImport(Gdi32)]
		static extern int CombineRgn(IntPtr hrgnDest, IntPtr hrgnSrc1, IntPtr hrgnSrc2, int fnCombineMode);
		[DllImport(Gdi32)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool DeleteObject(IntPtr hObject);

		public static HRGN CreateRectRgn(System.Drawing.Rectangle rect) {
			return new HRGN(CreateRectRgn(rect.Left, rect.Top, rect.Right, rect.Bottom));
		}
		/// <summary>
		/// Puts the combination of the two source regions into the destination region; returns the
		/// kind of region that results (0 on failure).
		/// </summary>
		public static int CombineRgn(HRGN destination, HRGN source1, HRGN source2, RegionCombineMode mode) {
			return CombineRgn((IntPtr)destination, (IntPtr)source1, (IntPtr)source2, (int)mode);
		}
		/// <summary>
		/// True while the key is held down (the high bit of its asynchronous state).
		/// </summary>
		public static bool GetKeyPressed(Keys keys) {
			return GetAsyncKeyState((uint)keys) < 0;
		}
		/// <summary>
		/// Shows or hides the caret of the thread's window that owns it.
		/// </summary>
		public static bool ShowCaret() {
			return ShowCaret(IntPtr.Zero);
		}
		public static bool HideCaret() {
			return HideCaret(IntPtr.Zero);
		}
		/// <summary>
		/// The window class name, empty when the window is gone.
		/// </summary>
		public static string GetClassName(IntPtr hWnd) {
			StringBuilder name = new StringBuilder(256);
			int length = GetClassName(hWnd, name, name.Capacity);
			return length > 0 ? name.ToString(0, length) : string.Empty;
		}
		/// <summary>
		/// The long form of a path given in short (8.3) names; the path itself when it has none or
		/// does not exist.
		/// </summary>
		public static string GetLongPathName(string path) {
			if (string.IsNullOrEmpty(path))
				return path;
			StringBuilder longPath = new StringBuilder(260);
			uint length = GetLongPathName(path, longPath, (uint)longPath.Capacity);
			if (length > longPath.Capacity) {
				longPath.Capacity = (int)length;
				length = GetLongPathName(path, longPath, (uint)longPath.Capacity);
			}
			return length == 0 || length > longPath.Capacity ? path : longPath.ToString(0, (int)length);
		}
		/// <summary>
		/// Synthesizes a mouse move or button event (coordinates normalized to 0..65535 with Absolute).
		/// </summary>
		public static void MouseEvent(MouseEventFlags flags, int dx, int dy, int data, IntPtr extraInfo) {
			mouse_event((uint)flags, dx, dy, data, extraInfo);
		}
		/// <summary>
		/// The virtual-key code of a key, without its modifiers.
		/// </summary>
		public static uint GetKeyValue(Keys key) {
			return (uint)(key & Keys.KeyCode);
		}
		/// <summary>
		/// Modifier keys are "sealed": they are held down while the keys after them are sent, not
		/// sent as keys of their own.
		/// </summary>
		public static bool IsSealedKey(Keys key) {
			switch (key & Keys.KeyCode) {
				case Keys.ShiftKey:
				case Keys.LShiftKey:
				case Keys.RShiftKey:
				case Keys.ControlKey:
				case Keys.LControlKey:
				case Keys.RControlKey:
				case Keys.Menu:
				case Keys.LMenu:
				case Keys.RMenu:
					return true;
			}
			return false;
		}
		/// <summary>
		/// Marks the key held down (or released) in the thread's keyboard state, as the window that
		/// gets the following key messages reads it.
		/// </summary>
		public static void SetKeyPressed(Keys key, bool pressed) {
			byte[] state = new byte[256];
			if (!GetKeyboardState(state))
				return;
			uint index = GetKeyValue(key);
			state[index] = (byte)(pressed ? state[index] | 0x80 : state[index] & ~0x80);
			SetKeyboardState(state);
		}
		/// <summary>
		/// The face name and point size of a GDI font handle.
		/// </summary>
		public static void GetFontNameAndPointSize(IntPtr hFont, out string fontName, out double pointSize) {
			using (System.Drawing.Font font = System.Drawing.Font.FromHfont(hFont)) {
				fontName = font.Name;
				pointSize = font.SizeInPoints;
			}
		}
		/// <summary>
		/// Loads a picture file (a bitmap, icon or metafile) as an OLE picture.
		/// </summary>
		public static object OleLoadPictureFile(string fileName) {
			return OleLoadPictureFile((object)fileName);
		}
		public static bool AddClipboardFormatListener(IWin32Window window) {
			return AddClipboardFormatListener(window.Handle);
		}
		public static bool RemoveClipboardFormatListener(IWin32Window window) {
			return RemoveClipboardFormatListener(window.Handle);
		}
		/// <summary>
		/// The clipboard's text, or an empty string when it holds none or cannot be opened.
		/// </summary>
		public static string GetClipboardText() {
			try {
				return Clipboard.ContainsText() ? Clipboard.GetText() : string.Empty;
			}
			catch(ExternalException) {
				return string.Empty;
			}
		}
		public static bool SetClipboardText(string text) {
			try {
				Clipboard.SetText(text);
				return true;
			}
			catch(ExternalException) {
				return false;
			}
		}
	}

	/// <summary>
	/// Receives the WinEvents of SetWinEventHook.
	/// </summary>
	public delegate void WinEventProc(IntPtr hWinEventHook, uint @event, IntPtr hwnd, uint idObject, uint idChild, uint dwEventThread, uint dwmsEventTime);

	/// <summary>
	/// mouse_event flags (winuser.h MOUSEEVENTF_*).
	/// </summary>
	[Flags]
	public enum MouseEventFlags {
		Move = 0x0001,
		LeftDown = 0x0002,
		LeftUp = 0x0004,
		RightDown = 0x0008,
		RightUp = 0x0010,
		MiddleDown = 0x0020,
		MiddleUp = 0x0040,
		Absolute = 0x8000
	}

	public static class Guids {
		public static readonly Guid IID_IAccessible = typeof(Interfaces.IAccessible).GUID;
	}

	internal static class NativeConstants {
		public const int HWND_MESSAGE = -3;
	}

	/// <summary>
	/// The window messages the helper windows and the subclassed editor windows handle
	/// (winuser.h); some under both their winuser.h name and a plain one.
	/// </summary>
	public enum WindowMessage {
		None = 0,
		WM_CREATE = 0x0001,
		WM_DESTROY = 0x0002,
		WM_SIZE = 0x0005,
		Size = WM_SIZE,
		Paint = 0x000F,
		WM_CLOSE = 0x0010,
		WM_CANCELMODE = 0x001F,
		WM_SETCURSOR = 0x0020,
		SetCursor = WM_SETCURSOR,
		MouseActivate = 0x0021,
		WindowPositionChanged = 0x0047,
		WM_NCDESTROY = 0x0082,
		NCHitTest = 0x0084,
		WM_KEYDOWN = 0x0100,
		WM_KEYUP = 0x0101,
		WM_CHAR = 0x0102,
		Char = WM_CHAR,
		WM_TIMER = 0x0113,
		WM_MOUSEMOVE = 0x0200,
		MouseMove = WM_MOUSEMOVE,
		WM_LBUTTONDOWN = 0x0201,
		LeftButtonDown = WM_LBUTTONDOWN,
		LeftButtonUp = 0x0202,
		WM_LBUTTONDBLCLK = 0x0203,
		LeftButtonDoubleClick = WM_LBUTTONDBLCLK,
		RightButtonDown = 0x0204,
		RightButtonUp = 0x0205,
		RightButtonDoubleClick = 0x0206,
		MiddleButtonDown = 0x0207,
		MiddleButtonUp = 0x0208,
		MiddleButtonDoubleClick = 0x0209,
		MouseWheel = 0x020A,
		XButtonDown = 0x020B,
		XButtonUp = 0x020C,
		XButtonDoubleClick = 0x020D,
		ImeChar = 0x0286,
		MouseHover = 0x02A1,
		WM_MOUSELEAVE = 0x02A3,
		MouseLeave = WM_MOUSELEAVE,
		WM_DESTROYCLIPBOARD = 0x0307,
		WM_DRAWCLIPBOARD = 0x0308,
		WM_CHANGECBCHAIN = 0x030D,
		WM_CLIPBOARDUPDATE = 0x031D
	}

	/// <summary>
	/// Virtual-key codes (winuser.h VK_*) that the key name helpers test.
	/// </summary>
	public static class VirtualKeys {
		public const int App = 0x5D;
		public const int Shift = 0x10;
		public const int Control = 0x11;
		public const int Menu = 0x12;
		public const int LeftShift = 0xA0;
		public const int RightShift = 0xA1;
		public const int LeftControl = 0xA2;
		public const int RightControl = 0xA3;
		public const int LeftMenu = 0xA4;
		public const int RightMenu = 0xA5;
		public const int BrowserBack = 0xA6;
		public const int BrowserForward = 0xA7;
		public const int BrowserRefresh = 0xA8;
		public const int BrowserStop = 0xA9;
		public const int BrowserSearch = 0xAA;
		public const int BrowserFavorites = 0xAB;
		public const int BrowserHome = 0xAC;
		public const int VolumeMute = 0xAD;
		public const int VolumeDown = 0xAE;
		public const int VolumeUp = 0xAF;
		public const int MediaNextTrack = 0xB0;
		public const int MediaPreviousTrack = 0xB1;
		public const int MediaStop = 0xB2;
		public const int MediaPlayPause = 0xB3;
		public const int LaunchMail = 0xB4;
		public const int LaunchMediaSelector = 0xB5;
		public const int LaunchApplication1 = 0xB6;
		public const int LaunchApplication2 = 0xB7;
	}

	/// <summary>
	/// Tests of COM result codes: negative values are failures.
	/// </summary>
	public static class HResult {
		public const int S_OK = 0;
		public static bool Succeeded(int hr) {
			return hr >= 0;
		}
		public static bool Failed(int hr) {
			return hr < 0;
		}
	}

	/// <summary>
	/// Turns the short key names that Windows reports into the names used in key bindings.
	/// </summary>
	internal static class KeyTranslator {
		static readonly System.Collections.Generic.Dictionary<string, string> _Names = new System.Collections.Generic.Dictionary<string, string> {
			{ "Left Arrow", "Left" },
			{ "Right Arrow", "Right" },
			{ "Up Arrow", "Up" },
			{ "Down Arrow", "Down" },
			{ "Ins", "Insert" },
			{ "Del", "Delete" },
			{ "PgUp", "Page Up" },
			{ "PgDn", "Page Down" },
		};
		public static string Translate(string keyName) {
			if(keyName == null)
				return string.Empty;
			string name;
			return _Names.TryGetValue(keyName, out name) ? name : keyName;
		}
	}
}
