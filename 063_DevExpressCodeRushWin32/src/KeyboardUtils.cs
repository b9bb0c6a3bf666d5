/*
 * Turns keyboard input into display names such as "Ctrl+Shift+F5". GetKeyName puts the scan code
 * into the key-state value and asks Win32 GetKeyNameText for a name. If that name is empty it
 * falls back to fixed names for browser, media and launch keys. GetName and GetBindingName then
 * write the ShiftPrefix text into the emptied builder and add the key name, or trim the last plus
 * when the key is itself a modifier.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace DevExpress.CodeRush.Win32
{
	public static class KeyboardUtils
	{
		const string StrCtrlKeyName = "Ctrl";
		const string StrShiftKeyName = "Shift";
		const string StrAltKeyName = "Alt";

		const string StrBrowseBack = "Browse Back";
		const string StrBrowseForward = "Browse Forward";
		const string StrRefresh = "Refresh";
		const string StrStopBrowse = "Stop Browse";
		const string StrSearch = "Search";
		const string StrFavorites = "Favorites";
		const string StrWebHome = "Web/Home";
		const string StrMute = "Mute";
		const string StrVolumeDown = "Volume Down";
		const string StrVolumeUp = "Volume Up";
		const string StrNextTrack = "Next Track";
		const string StrPreviousTrack = "Previous Track";
		const string StrStopMedia = "Stop Media";
		const string StrPlayPause = "Play/Pause";
		const string StrMail = "Mail";
		const string StrMedia = "Media";
		const string StrMyComputer = "My Computer";
		const string StrCalculator = "Calculator";

		public static string GetCtrlKeyName()
		{
			return StrCtrlKeyName;
		}
		public static string GetShiftKeyName()
		{
			return StrShiftKeyName;
		}
		public static string GetAltKeyName()
		{
			return StrAltKeyName;
		}
		/// <summary>
		/// Builds the prefix in fixed Ctrl, Shift, Alt order with a plus after each, so Ctrl and
		/// Alt down give "Ctrl+Alt+" and no flags give an empty string.
		/// </summary>
		public static string ShiftPrefix(bool isCtrlKeyDown, bool isShiftKeyDown, bool isAltKeyDown){
			StringBuilder textBuffer = new StringBuilder();
			if(isCtrlKeyDown)
				textBuffer.Append(GetCtrlKeyName() + "+");
			if(isShiftKeyDown)
				textBuffer.Append(GetShiftKeyName() + "+");
			if(isAltKeyDown)
				textBuffer.Append(GetAltKeyName() + "+");
			return textBuffer.ToString();
		}
		public static void GetKeyName(int keyState, int keyCode, out StringBuilder builder, out string keyName)
		{
			// Map type 0 converts the virtual-key code to a scan code; zero means no mapping, and
			// keyState is then used unchanged.
			uint scanCode = NativeServices.MapVirtualKey((uint)keyCode, 0);
			if (scanCode != 0)
				keyState = ((keyState & unchecked((int)0xFF00FFFF)) | (int)((scanCode & 0xff) << 16 & 0xff0000));
			builder = new StringBuilder(65);
			int length = NativeServices.GetKeyNameText(keyState, builder, 65);
			// Clamps the reported length so ToString never reads past the text the builder
			// actually holds.
			length = (length > builder.Length) ? builder.Length : length;
			keyName = builder.ToString(0, length);
			if (string.IsNullOrEmpty(keyName))
			{
				keyName = GetAppServicesKeyName(keyState, keyCode);
			}
			// Callers append the prefix to this builder, so it must come back empty; the name
			// travels in keyName.
			builder.Length = 0;
		}
		/// <summary>
		/// Matches the generic, left and right codes for Ctrl, Shift and Alt (Menu).
		/// </summary>
		public static bool IsModifierKey(int keyCode)
		{
			return keyCode == VirtualKeys.Control ||
						 keyCode == VirtualKeys.LeftControl ||
						 keyCode == VirtualKeys.RightControl ||
						 keyCode == VirtualKeys.Shift ||
						 keyCode == VirtualKeys.LeftShift ||
						 keyCode == VirtualKeys.RightShift ||
						 keyCode == VirtualKeys.Menu ||
						 keyCode == VirtualKeys.LeftMenu ||
						 keyCode == VirtualKeys.RightMenu;
		}

		public static string GetAppServicesKeyName(int keyState, int keyCode)
		{
			// A name comes back only when keyState equals one of these two exact values and the
			// code is in the switch; otherwise the result is an empty string.
			if (keyState == (int)16777217 || keyState == unchecked((int)0xC1000001))
			{
				switch (keyCode)
				{
					case VirtualKeys.BrowserBack:
						return StrBrowseBack;
					case VirtualKeys.BrowserForward:
						return StrBrowseForward;
					case VirtualKeys.BrowserRefresh:
						return StrRefresh;
					case VirtualKeys.BrowserStop:
						return StrStopBrowse;
					case VirtualKeys.BrowserSearch:
						return StrSearch;
					case VirtualKeys.BrowserFavorites:
						return StrFavorites;
					case VirtualKeys.BrowserHome:
						return StrWebHome;
					case VirtualKeys.VolumeMute:
						return StrMute;
					case VirtualKeys.VolumeDown:
						return StrVolumeDown;
					case VirtualKeys.VolumeUp:
						return StrVolumeUp;
					case VirtualKeys.MediaNextTrack:
						return StrNextTrack;
					case VirtualKeys.MediaPreviousTrack:
						return StrPreviousTrack;
					case VirtualKeys.MediaStop:
						return StrStopMedia;
					case VirtualKeys.MediaPlayPause:
						return StrPlayPause;
					case VirtualKeys.LaunchMail:
						return StrMail;
					case VirtualKeys.LaunchMediaSelector:
						return StrMedia;
					case VirtualKeys.LaunchApplication1:
						return StrMyComputer;
					case VirtualKeys.LaunchApplication2:
						return StrCalculator;
				}
			}
			return string.Empty;
		}

		public static string GetName(int keyState, int keyCode)
		{
			return GetName(keyState, keyCode, false, false, false);
		}

		/// <summary>
		/// Ctrl down with a key named "A" gives "Ctrl+A". Ctrl and Shift flagged with Shift as the
		/// key gives "Ctrl+Shift", since the last plus is dropped. A modifier key with no flags
		/// leaves the builder empty, so its own name is appended.
		/// </summary>
		public static string GetName(int keyState, int keyCode, bool isCtrlKeyDown, bool isShiftKeyDown, bool isAltKeyDown)
		{
			StringBuilder builder;
			string keyName;
			GetKeyName(keyState, keyCode, out builder, out keyName);
			builder.Append(ShiftPrefix(isCtrlKeyDown, isShiftKeyDown, isAltKeyDown));
			//If we are a modifier key itself and there is something in the builder, we remove the character we appended because the user is pressing the modifier alone
			if (IsModifierKey(keyCode) && builder.Length > 0)
				builder.Remove(builder.Length - 1, 1);
			else
				builder.Append(keyName);
			return builder.ToString();
		}

		/// <summary>
		/// Static and settable within the assembly, so replacing it changes the MapVirtualKey and
		/// GetKeyNameText calls for every caller here; GetAsyncKeyState and CodeToString call
		/// NativeMethods directly.
		/// </summary>
		internal static INativeMethodServices NativeServices { get; set; } = new NativeMethodServices();

		/// <summary>
		/// Map type 1 converts a scan code to a virtual-key code without telling left from right.
		/// </summary>
		public static uint MapVirtual(int scanCode)
		{
			return NativeServices.MapVirtualKey((uint)scanCode, 1u);
		}

		/// <summary>
		/// Map type 3 also converts a scan code, but gives separate left and right codes for Shift,
		/// Ctrl and Alt.
		/// </summary>
		public static uint MapVirtualLeftRight(int scanCode)
		{
			return NativeServices.MapVirtualKey((uint)scanCode, 3u);
		}

		public static short GetAsyncKeyState(int vKey)
		{
			return NativeMethods.GetAsyncKeyState((uint)vKey);
		}

		public static string CodeToString(uint virtKey, uint scanCode)
		{
			uint foo;
			// Looks up the keyboard layout of the thread that owns this process's main window; a
			// zero handle ends with an empty string.
			IntPtr active_app_layout = NativeMethods.GetKeyboardLayout((int)NativeMethods.GetWindowThreadProcessId(Process.GetCurrentProcess().MainWindowHandle, out foo));
			if (active_app_layout == IntPtr.Zero)
				return string.Empty;
			byte[] kb_state = new byte[256];
			if (!NativeMethods.GetKeyboardState(kb_state))
				return string.Empty;
			//returns a string corresponding to what the key would produce in the active application's keyboard layout, 
			//so if there's a diacritic the result is ugly, but limit the tests to those scan codes that qualify
			StringBuilder s = new StringBuilder(10);
			// ToUnicode writes at most the builder's capacity of 10 characters, based on the
			// keyboard state captured above.
			NativeMethods.ToUnicode(virtKey, scanCode, kb_state, s, s.Capacity, 0);
			return s.ToString();
		}

		/// <summary>
		/// Follows the same steps as GetName, except that the key name passes through
		/// KeyTranslator.Translate before it is appended.
		/// </summary>
		public static string GetBindingName(int keyState, int keyCode, bool isCtrlKeyDown, bool isShiftKeyDown, bool isAltKeyDown)
		{
			StringBuilder builder;
			string keyName;
			GetKeyName(keyState, keyCode, out builder, out keyName);
			builder.Append(ShiftPrefix(isCtrlKeyDown, isShiftKeyDown, isAltKeyDown));
			//If we are a modifier key itself and there is something in the builder, we remove the character we appended because the user is pressing the modifier alone
			if (IsModifierKey(keyCode) && builder.Length > 0)
				builder.Remove(builder.Length - 1, 1);
			else
				builder.Append(KeyTranslator.Translate(keyName));
			return builder.ToString();
		}

		/// <summary>
		/// Default NativeServices implementation; each method forwards straight to the matching
		/// NativeMethods call.
		/// </summary>
		private class NativeMethodServices : INativeMethodServices
		{
			public int GetKeyNameText(int aParam, StringBuilder aText, int aMaxCount)
			{
				return NativeMethods.GetKeyNameText(aParam, aText, aMaxCount);
			}

			public uint MapVirtualKey(uint Code, uint aMapType)
			{
				return NativeMethods.MapVirtualKey(Code, aMapType);
			}
		}
	}
}
