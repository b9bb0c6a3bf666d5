// Stand-in for Windows (it can't run here): the timers of a window (user32's SetTimer, KillTimer) and IsWindow, which
// 063's Win32.Timer calls (029's editor idle ticks on one). Under Mono, which has no user32, the calls go to
// Native/win32keys.c (mapped in Native/*.dll.config), which hands them on here. As Windows does, a window's timer sends
// the window WM_TIMER (its id as wParam) at its interval, on the thread that set it (the window's), while that thread
// runs its messages; a timer ends with KillTimer or with its window. Mono's Windows Forms keeps the windows and runs
// each thread's timers in its message loop: each timer here is one of its timers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace IdeHost
{
	public partial class Keyboard
	{
		const int WM_TIMER = 0x0113;

		// The running timers by window and id.
		readonly Dictionary<KeyValuePair<IntPtr, uint>, Timer> _Timers = new Dictionary<KeyValuePair<IntPtr, uint>, Timer>();

		// An id is a 32-bit argument: only its low half is the caller's.
		static uint Id(IntPtr id) { return unchecked((uint)Int(id)); }

		/// <summary>Starts the window's timer of that id (in place of one it has already); gives the id, 0 for no window.</summary>
		IntPtr SetTimer(IntPtr window, IntPtr id, IntPtr interval, IntPtr function, IntPtr e, IntPtr f)
		{
			if (!IsWindow(window))
				return IntPtr.Zero;
			KillTimer(window, id, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
			Timer timer = new Timer { Interval = Math.Max(1, Int(interval)) };
			timer.Tick += delegate
			{
				if (IsWindow(window))
					SendMessage(window, WM_TIMER, new IntPtr(Id(id)));
				else
					KillTimer(window, id, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
			};
			lock (_Timers)
				_Timers[new KeyValuePair<IntPtr, uint>(window, Id(id))] = timer;
			timer.Start();
			return new IntPtr(Id(id));
		}

		/// <summary>Ends the window's timer of that id: 1, or 0 where it has none.</summary>
		IntPtr KillTimer(IntPtr window, IntPtr id, IntPtr c, IntPtr d, IntPtr e, IntPtr f)
		{
			KeyValuePair<IntPtr, uint> key = new KeyValuePair<IntPtr, uint>(window, Id(id));
			Timer timer;
			lock (_Timers)
			{
				if (!_Timers.TryGetValue(key, out timer))
					return IntPtr.Zero;
				_Timers.Remove(key);
			}
			timer.Dispose();
			return new IntPtr(1);
		}

		IntPtr IsWindow(IntPtr window, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f) { return new IntPtr(IsWindow(window) ? 1 : 0); }

		static bool IsWindow(IntPtr window) { return window != IntPtr.Zero && NativeWindow.FromHandle(window) != null; }

		/// <summary>The message goes to the window's procedure (Mono's XplatUI.SendMessage, as its own controls send theirs).</summary>
		static void SendMessage(IntPtr window, int message, IntPtr wParam)
		{
			Type platform = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
			Type messages = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
			MethodInfo send = platform.GetMethod("SendMessage", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(IntPtr), messages, typeof(IntPtr), typeof(IntPtr) }, null);
			send.Invoke(null, new object[] { window, Enum.ToObject(messages, message), wParam, IntPtr.Zero });
		}
	}
}
