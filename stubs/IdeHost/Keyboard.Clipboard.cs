// Stand-in for Windows (it can't run here): the clipboard's format listeners (user32's AddClipboardFormatListener,
// RemoveClipboardFormatListener), through which 029's clipboard monitor (063's NativeMethods) hears of each change of
// the clipboard. Under Mono, which has no user32, the calls go to Native/win32keys.c (mapped in
// Native/DevExpressCodeRushWin32.dll.config), which hands them on here. As Windows does, a change of the clipboard (the
// editor's Copy and Cut, EditorCommands) posts each listening window WM_CLIPBOARDUPDATE, which the window gets on its
// thread as that thread runs its messages; a window listens until it is removed or goes.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace IdeHost
{
	public partial class Keyboard
	{
		const int WM_CLIPBOARDUPDATE = 0x031D;

		// The listening windows: the clipboard is the system's, one for every keyboard.
		static readonly List<IntPtr> _ClipboardListeners = new List<IntPtr>();

		/// <summary>The window listens for the clipboard's changes: 1, or 0 for no window.</summary>
		IntPtr AddClipboardFormatListener(IntPtr window, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f)
		{
			if (!IsWindow(window))
				return IntPtr.Zero;
			lock (_ClipboardListeners)
				if (!_ClipboardListeners.Contains(window))
					_ClipboardListeners.Add(window);
			return new IntPtr(1);
		}

		/// <summary>The window listens no more: 1, or 0 where it did not listen.</summary>
		IntPtr RemoveClipboardFormatListener(IntPtr window, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f)
		{
			lock (_ClipboardListeners)
				return new IntPtr(_ClipboardListeners.Remove(window) ? 1 : 0);
		}

		/// <summary>The clipboard's content changed: each listening window that is still a window gets WM_CLIPBOARDUPDATE posted.</summary>
		public static void ClipboardChanged()
		{
			IntPtr[] listeners;
			lock (_ClipboardListeners)
			{
				_ClipboardListeners.RemoveAll(window => !IsWindow(window));
				listeners = _ClipboardListeners.ToArray();
			}
			foreach (IntPtr window in listeners)
				PostMessage(window, WM_CLIPBOARDUPDATE);
		}

		/// <summary>The message goes to the queue of the window's thread (Mono's XplatUI.PostMessage), which hands it to the window's procedure.</summary>
		static void PostMessage(IntPtr window, int message)
		{
			Type platform = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
			Type messages = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
			MethodInfo post = platform.GetMethod("PostMessage", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(IntPtr), messages, typeof(IntPtr), typeof(IntPtr) }, null);
			post.Invoke(null, new object[] { window, Enum.ToObject(messages, message), IntPtr.Zero, IntPtr.Zero });
		}
	}
}
