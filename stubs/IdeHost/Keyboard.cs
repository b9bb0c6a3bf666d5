// Stand-in for Windows' keyboard (it can't run here): the thread hooks the core installs (SetWindowsHookEx, 063's
// KeyboardHook and CBTHook), the keyboard's state (GetAsyncKeyState, GetKeyState, GetKeyboardState and Mono's own copy
// that Control.ModifierKeys reads) and the US layout's key codes and names (MapVirtualKey, VkKeyScanEx, ToUnicode,
// GetKeyNameText). Under Mono, which has no user32, the core's calls of these go to Native/win32keys.c (mapped in
// Native/*.dll.config), which hands them on here; on Windows the core's code runs as it is. A key pressed here reaches the thread's keyboard hooks as
// Windows hands it on, the latest hook first.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace IdeHost
{
	public partial class Keyboard
	{
		delegate IntPtr Procedure(IntPtr a, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f);
		[UnmanagedFunctionPointer(CallingConvention.Winapi)]
		delegate IntPtr HookProcedure(int code, IntPtr wParam, IntPtr lParam);

		const string Library = "libidehostkeys.so";
		const int WH_KEYBOARD = 2;
		public const int VK_SHIFT = 0x10, VK_CONTROL = 0x11, VK_MENU = 0x12;

		[DllImport(Library)]
		static extern void IdeHost_SetProcedure(int index, Procedure procedure);

		class Hook
		{
			public int Type;
			public IntPtr Handle;
			public int Thread;
			public Delegate Procedure;
		}

		// The hooks, the latest first.
		readonly List<Hook> _Hooks = new List<Hook>();
		readonly byte[] _State = new byte[256];
		readonly List<Procedure> _Procedures = new List<Procedure>();
		int _LastHandle;

		/// <summary>
		/// Gives the native part its procedures (Mono only: Windows has its own keyboard). The core's assemblies' configs
		/// (Native/*.dll.config, beside them) point their calls of Windows' keyboard functions at the native part.
		/// </summary>
		public void Install()
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				return;
			Procedure[] procedures = { SetWindowsHookEx, UnhookWindowsHookEx, CallNextHookEx, GetCurrentThreadId, GetAsyncKeyState, GetKeyState, GetKeyboardState, MapVirtualKey, GetKeyboardLayout, GetWindowThreadProcessId, VkKeyScanEx, ToUnicode, GetKeyNameText, GetForegroundWindow, SetTimer, KillTimer, IsWindow, AddClipboardFormatListener, RemoveClipboardFormatListener, SetClipboardViewer, ChangeClipboardChain };
			for (int i = 0; i < procedures.Length; i++)
			{
				_Procedures.Add(procedures[i]);
				IdeHost_SetProcedure(i, procedures[i]);
			}
			IdeHost_SetWindowPosProcedure(_WindowPos = SetWindowPos);
			AppDomain.CurrentDomain.ProcessExit += Uninstall;
		}

		/// <summary>
		/// As the process ends, before the runtime finalizes every object (the procedures' native entries are freed
		/// with them), the native part gets its procedures back: the finalizers that still call it (063's timer
		/// window's) get its answers for a process whose windows are gone.
		/// </summary>
		void Uninstall(object sender, EventArgs e)
		{
			for (int i = 0; i < _Procedures.Count; i++)
				IdeHost_SetProcedure(i, null);
			IdeHost_SetWindowPosProcedure(null);
		}

		static int Int(IntPtr value) { return unchecked((int)value.ToInt64()); }
		static int ThreadId { get { return Thread.CurrentThread.ManagedThreadId; } }

		IntPtr SetWindowsHookEx(IntPtr type, IntPtr procedure, IntPtr module, IntPtr thread, IntPtr e, IntPtr f)
		{
			Hook hook = new Hook { Type = Int(type), Handle = new IntPtr(++_LastHandle), Thread = Int(thread) };
			// Mono gives back the delegate the function pointer was made for (063's HookProc).
			hook.Procedure = Marshal.GetDelegateForFunctionPointer(procedure, typeof(HookProcedure));
			_Hooks.Insert(0, hook);
			return hook.Handle;
		}

		IntPtr UnhookWindowsHookEx(IntPtr handle, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f)
		{
			return new IntPtr(_Hooks.RemoveAll(hook => hook.Handle == handle));
		}

		/// <summary>Hands the notification to the hook after the given one of its kind and thread; 0 when none is left.</summary>
		IntPtr CallNextHookEx(IntPtr handle, IntPtr code, IntPtr wParam, IntPtr lParam, IntPtr e, IntPtr f)
		{
			int index = _Hooks.FindIndex(hook => hook.Handle == handle);
			return index < 0 ? IntPtr.Zero : CallHooks(_Hooks[index].Type, index + 1, Int(code), wParam, lParam);
		}

		IntPtr CallHooks(int type, int from, int code, IntPtr wParam, IntPtr lParam)
		{
			for (int i = from; i < _Hooks.Count; i++)
				if (_Hooks[i].Type == type && _Hooks[i].Thread == ThreadId)
					return (IntPtr)_Hooks[i].Procedure.DynamicInvoke(code, wParam, lParam);
			return IntPtr.Zero;
		}

		IntPtr GetCurrentThreadId(IntPtr a, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f) { return new IntPtr(ThreadId); }

		bool IsDown(int key) { return (_State[key & 0xFF] & 0x80) != 0; }

		IntPtr GetAsyncKeyState(IntPtr key, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f) { return new IntPtr(IsDown(Int(key)) ? short.MinValue : 0); }

		IntPtr GetKeyState(IntPtr key, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f)
		{
			return new IntPtr((IsDown(Int(key)) ? short.MinValue : 0) | (_State[Int(key) & 0xFF] & 1));
		}

		IntPtr GetKeyboardState(IntPtr state, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f)
		{
			Marshal.Copy(_State, 0, state, _State.Length);
			return new IntPtr(1);
		}

		// The US layout: each key's virtual key, scan code, and the characters it types without and with Shift.
		static readonly object[][] Layout = {
			new object[] { 0x08, 0x0E, "\b", "\b" }, new object[] { 0x09, 0x0F, "\t", "\t" }, new object[] { 0x0D, 0x1C, "\r", "\r" },
			new object[] { 0x10, 0x2A, null, null }, new object[] { 0x11, 0x1D, null, null }, new object[] { 0x12, 0x38, null, null },
			new object[] { 0x1B, 0x01, "\u001b", "\u001b" }, new object[] { 0x20, 0x39, " ", " " },
			new object[] { 0x21, 0x49 }, new object[] { 0x22, 0x51 }, new object[] { 0x23, 0x4F }, new object[] { 0x24, 0x47 },
			new object[] { 0x25, 0x4B }, new object[] { 0x26, 0x48 }, new object[] { 0x27, 0x4D }, new object[] { 0x28, 0x50 },
			new object[] { 0x2D, 0x52 }, new object[] { 0x2E, 0x53 },
			new object[] { 0xBA, 0x27, ";", ":" }, new object[] { 0xBB, 0x0D, "=", "+" }, new object[] { 0xBC, 0x33, ",", "<" },
			new object[] { 0xBD, 0x0C, "-", "_" }, new object[] { 0xBE, 0x34, ".", ">" }, new object[] { 0xBF, 0x35, "/", "?" },
			new object[] { 0xC0, 0x29, "`", "~" }, new object[] { 0xDB, 0x1A, "[", "{" }, new object[] { 0xDC, 0x2B, "\\", "|" },
			new object[] { 0xDD, 0x1B, "]", "}" }, new object[] { 0xDE, 0x28, "'", "\"" },
		};
		const string ShiftedDigits = ")!@#$%^&*(", Letters = "QWERTYUIOPASDFGHJKLZXCVBNM";
		static readonly int[] LetterScanCodes = { 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18, 0x19, 0x1E, 0x1F, 0x20, 0x21, 0x22, 0x23, 0x24, 0x25, 0x26, 0x2C, 0x2D, 0x2E, 0x2F, 0x30, 0x31, 0x32 };
		static readonly string[] Names = { "Backspace", "Tab", "Enter", "Shift", "Ctrl", "Alt", "Esc", "Space", "Page Up", "Page Down", "End", "Home", "Left", "Up", "Right", "Down", "Insert", "Delete" };

		/// <summary>The scan code of a virtual key; 0 when the layout has no such key.</summary>
		public static int ScanCode(int key)
		{
			if (key >= '0' && key <= '9')
				return key == '0' ? 0x0B : 0x01 + key - '0';
			if (key >= 'A' && key <= 'Z')
				return LetterScanCodes[Letters.IndexOf((char)key)];
			if (key >= 0x70 && key <= 0x79)
				return 0x3B + key - 0x70;
			if (key == 0x7A || key == 0x7B)
				return 0x57 + key - 0x7A;
			foreach (object[] entry in Layout)
				if ((int)entry[0] == key)
					return (int)entry[1];
			return 0;
		}

		static int KeyOfScanCode(int scanCode)
		{
			for (int key = 1; key < 256; key++)
				if (ScanCode(key) == scanCode)
					return key;
			return 0;
		}

		/// <summary>The character a key types, with or without Shift; '\0' for none.</summary>
		public static char Character(int key, bool shift)
		{
			if (key >= '0' && key <= '9')
				return shift ? ShiftedDigits[key - '0'] : (char)key;
			if (key >= 'A' && key <= 'Z')
				return shift ? (char)key : char.ToLowerInvariant((char)key);
			foreach (object[] entry in Layout)
				if ((int)entry[0] == key && entry.Length > 2 && entry[2] != null)
					return ((string)entry[shift ? 3 : 2])[0];
			return '\0';
		}

		/// <summary>The key that types a character and whether it needs Shift (VkKeyScan's answer); -1 when no key types it.</summary>
		public static int KeyOfCharacter(char ch)
		{
			if (ch == '\n')
				ch = '\r';
			for (int key = 1; key < 256; key++)
			{
				if (Character(key, false) == ch)
					return key;
				if (Character(key, true) == ch)
					return key | 0x100;
			}
			return -1;
		}

		/// <summary>Type 0: virtual key to scan code; 1 and 3: scan code to virtual key; 2: virtual key to its character.</summary>
		IntPtr MapVirtualKey(IntPtr code, IntPtr type, IntPtr c, IntPtr d, IntPtr e, IntPtr f)
		{
			int value = Int(code);
			switch (Int(type))
			{
				case 0: return new IntPtr(ScanCode(value));
				case 2: return new IntPtr(char.ToUpperInvariant(Character(value, false)));
				default: return new IntPtr(KeyOfScanCode(value));
			}
		}

		/// <summary>The layout, English (United States).</summary>
		IntPtr GetKeyboardLayout(IntPtr thread, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f) { return new IntPtr(0x04090409); }

		/// <summary>The windows are the stand-in's, on its thread, in its process.</summary>
		IntPtr GetWindowThreadProcessId(IntPtr window, IntPtr process, IntPtr c, IntPtr d, IntPtr e, IntPtr f)
		{
			if (process != IntPtr.Zero)
				Marshal.WriteInt32(process, System.Diagnostics.Process.GetCurrentProcess().Id);
			return new IntPtr(ThreadId);
		}

		IntPtr VkKeyScanEx(IntPtr ch, IntPtr layout, IntPtr c, IntPtr d, IntPtr e, IntPtr f)
		{
			return new IntPtr(unchecked((ushort)KeyOfCharacter((char)Int(ch))));
		}

		/// <summary>The character the key types with the keys held in the state given, into the caller's buffer: 1, or 0 for none.</summary>
		IntPtr ToUnicode(IntPtr key, IntPtr scanCode, IntPtr state, IntPtr buffer, IntPtr size, IntPtr flags)
		{
			bool shift = state != IntPtr.Zero && (Marshal.ReadByte(state, VK_SHIFT) & 0x80) != 0;
			char ch = Character(Int(key), shift);
			if (ch == '\0' || Int(size) < 1)
				return IntPtr.Zero;
			Marshal.WriteInt16(buffer, 0, ch);
			if (Int(size) > 1)
				Marshal.WriteInt16(buffer, 2, 0);
			return new IntPtr(1);
		}

		/// <summary>The name of the key whose scan code a key message's lParam holds, into the caller's buffer; its length.</summary>
		IntPtr GetKeyNameText(IntPtr lParam, IntPtr buffer, IntPtr size, IntPtr d, IntPtr e, IntPtr f)
		{
			string name = KeyName(KeyOfScanCode((Int(lParam) >> 16) & 0xFF));
			int length = Math.Min(name.Length, Int(size) - 1);
			if (length < 0)
				return IntPtr.Zero;
			Marshal.Copy((name.Substring(0, length) + "\0").ToCharArray(), 0, buffer, length + 1);
			return new IntPtr(length);
		}

		/// <summary>A key's name as the layout gives it ("A", "F12", "Enter", ...); empty for a key it doesn't hold.</summary>
		public static string KeyName(int key)
		{
			if ((key >= '0' && key <= '9') || (key >= 'A' && key <= 'Z'))
				return ((char)key).ToString();
			if (key >= 0x70 && key <= 0x7B)
				return "F" + (key - 0x6F);
			for (int i = 0; i < Layout.Length; i++)
				if ((int)Layout[i][0] == key)
					return i < Names.Length ? Names[i] : ((string)Layout[i][2]);
			return string.Empty;
		}

		/// <summary>The virtual key of a name of KeyName (or "Ctrl", "Esc", ... and a character); -1 for none.</summary>
		public static int KeyOfName(string name)
		{
			for (int key = 1; key < 256; key++)
				if (string.Equals(KeyName(key), name, StringComparison.OrdinalIgnoreCase))
					return key;
			int typed = name.Length == 1 ? KeyOfCharacter(name[0]) : -1;
			return typed < 0 ? -1 : typed & 0xFF;
		}

		/// <summary>
		/// The key goes down or up: the keyboard's state changes, then the thread's keyboard hooks get the key message
		/// (lParam: repeat count 1, scan code, Alt held, previous state and transition). Gives true when a hook took it.
		/// </summary>
		public bool Send(int key, bool down)
		{
			if (down)
				_State[key] |= 0x80;
			else
				_State[key] &= 0x7F;
			if (key == VK_SHIFT || key == VK_CONTROL || key == VK_MENU)
				SetMonoKeyState(key, down);
			long lParam = 1 | (ScanCode(key) << 16);
			if (IsDown(VK_MENU))
				lParam |= 1 << 29;
			if (!down)
				lParam |= 0xC0000000L;
			return CallHooks(WH_KEYBOARD, 0, 0, new IntPtr(key), new IntPtr(unchecked((int)lParam))) != IntPtr.Zero;
		}

		public bool ShiftDown { get { return IsDown(VK_SHIFT); } }
		public bool ControlOrAltDown { get { return IsDown(VK_CONTROL) || IsDown(VK_MENU); } }

		/// <summary>
		/// Mono's Windows Forms keeps its own copy of the keyboard's state (its X11 keyboard's key state table), where
		/// Control.ModifierKeys reads Shift, Ctrl and Alt; the stand-in's keys set it as Windows' keyboard does.
		/// </summary>
		static void SetMonoKeyState(int key, bool down)
		{
			const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
			Assembly forms = typeof(System.Windows.Forms.Control).Assembly;
			Type platform = forms.GetType("System.Windows.Forms.XplatUI");
			FieldInfo driverField = platform == null ? null : platform.GetField("driver", Any);
			object driver = driverField == null ? null : driverField.GetValue(null);
			FieldInfo keyboardField = driver == null ? null : driver.GetType().GetField("Keyboard", Any);
			object keyboard = keyboardField == null ? null : keyboardField.GetValue(keyboardField.IsStatic ? null : driver);
			FieldInfo tableField = keyboard == null ? null : keyboard.GetType().GetField("key_state_table", Any);
			byte[] table = tableField == null ? null : (byte[])tableField.GetValue(keyboard);
			if (table != null)
				table[key] = (byte)(down ? table[key] | 0x80 : table[key] & 0x7F);
		}
	}
}
