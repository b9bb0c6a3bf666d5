// Stand-in for Windows (it can't run here): the foreground window, which 029's IDEServices.IsActive asks for (a hint is
// shown only while the IDE is the active application). The stand-in runs with no other application: its main window
// is the foreground one. It has no native window (DTE.MainWindow's handle is zero), so the foreground window is a
// handle of its own that GetWindowThreadProcessId places in the stand-in's process, as every window here.
using System;

namespace IdeHost
{
	public partial class Keyboard
	{
		static readonly IntPtr ForegroundWindow = new IntPtr(0x10010);

		IntPtr GetForegroundWindow(IntPtr a, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f) { return ForegroundWindow; }
	}
}
