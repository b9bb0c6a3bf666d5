// Stand-in for Windows (it can't run here): the clipboard's format listeners (user32's AddClipboardFormatListener,
// RemoveClipboardFormatListener) and its viewers (SetClipboardViewer, ChangeClipboardChain, which 029's clipboard
// monitor uses where the system's version is below 6, as Mono reports the kernel's), through which the core (063's
// NativeMethods) hears of each change of the clipboard. Under Mono, which has no user32, the calls go to
// Native/win32keys.c (mapped in Native/DevExpressCodeRushWin32.dll.config), which hands them on here. As Windows does,
// a change of the clipboard (the editor's Copy and Cut, EditorCommands) posts each listening window WM_CLIPBOARDUPDATE,
// and each viewer WM_DRAWCLIPBOARD, which the window gets on its thread as that thread runs its messages; a window
// listens until it is removed or goes. Each viewer is told here, so none has a next viewer to pass the message on to.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace IdeHost
{
	public partial class Keyboard
	{
		const int WM_CLIPBOARDUPDATE = 0x031D, WM_DRAWCLIPBOARD = 0x0308;

		// The listening windows with the message each gets: the clipboard is the system's, one for every keyboard.
		static readonly Dictionary<IntPtr, int> _ClipboardListeners = new Dictionary<IntPtr, int>();

		/// <summary>The window listens for the clipboard's changes: 1, or 0 for no window.</summary>
		IntPtr AddClipboardFormatListener(IntPtr window, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f)
		{
			if (!IsWindow(window))
				return IntPtr.Zero;
			lock (_ClipboardListeners)
				_ClipboardListeners[window] = WM_CLIPBOARDUPDATE;
			return new IntPtr(1);
		}

		/// <summary>The window views the clipboard's changes; the next viewer it is to tell: none.</summary>
		IntPtr SetClipboardViewer(IntPtr window, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f)
		{
			if (IsWindow(window))
				lock (_ClipboardListeners)
					_ClipboardListeners[window] = WM_DRAWCLIPBOARD;
			return IntPtr.Zero;
		}

		/// <summary>The window leaves the clipboard's viewers: 1, or 0 where it was none.</summary>
		IntPtr ChangeClipboardChain(IntPtr window, IntPtr next, IntPtr c, IntPtr d, IntPtr e, IntPtr f)
		{
			return RemoveClipboardFormatListener(window, next, c, d, e, f);
		}

		/// <summary>The window listens no more: 1, or 0 where it did not listen.</summary>
		IntPtr RemoveClipboardFormatListener(IntPtr window, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f)
		{
			lock (_ClipboardListeners)
				return new IntPtr(_ClipboardListeners.Remove(window) ? 1 : 0);
		}

		/// <summary>The clipboard's content changed: each listening window that is still a window gets its message posted.</summary>
		public static void ClipboardChanged()
		{
			KeyValuePair<IntPtr, int>[] listeners;
			lock (_ClipboardListeners)
				listeners = new List<KeyValuePair<IntPtr, int>>(_ClipboardListeners).ToArray();
			foreach (KeyValuePair<IntPtr, int> listener in listeners)
				if (IsWindow(listener.Key))
					PostMessage(listener.Key, listener.Value);
				else
					lock (_ClipboardListeners)
						_ClipboardListeners.Remove(listener.Key);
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
