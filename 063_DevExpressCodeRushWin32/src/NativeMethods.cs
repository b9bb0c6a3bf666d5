namespace DevExpress.CodeRush.Win32 {
	using System;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Windows.Forms;

	/// <summary>
	/// The user32 and kernel32 calls of the keyboard, hook, timer and clipboard helpers.
	/// </summary>
	internal static class NativeMethods {
		const string User32 = "user32.dll";
		const string Kernel32 = "kernel32.dll";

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

		/// <summary>
		/// True while the key is held down (the high bit of its asynchronous state).
		/// </summary>
		public static bool GetKeyPressed(Keys keys) {
			return GetAsyncKeyState((uint)keys) < 0;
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

	internal static class NativeConstants {
		public const int HWND_MESSAGE = -3;
	}

	/// <summary>
	/// The window messages the helper windows handle (winuser.h).
	/// </summary>
	internal enum WindowMessage {
		WM_DESTROY = 0x0002,
		WM_CLOSE = 0x0010,
		WM_TIMER = 0x0113,
		WM_DESTROYCLIPBOARD = 0x0307,
		WM_CLIPBOARDUPDATE = 0x031D
	}

	/// <summary>
	/// Virtual-key codes (winuser.h VK_*) that the key name helpers test.
	/// </summary>
	public static class VirtualKeys {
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
