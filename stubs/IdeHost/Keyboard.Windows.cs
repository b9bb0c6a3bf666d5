// Stand-in for Windows (it can't run here): user32's SetWindowPos, with which 063's NativeMethods places and shows the
// core's windows (029's feedback window, hints). Under Mono, which has no user32, the call goes to Native/win32keys.c
// (mapped in Native/DevExpressCodeRushWin32.dll.config), which hands it on here. Mono's Windows Forms keeps the windows:
// the window of the handle is moved, sized, kept above the others or not, shown or hidden as the flags say.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IdeHost
{
	public partial class Keyboard
	{
		delegate IntPtr WindowPosProcedure(IntPtr window, IntPtr insertAfter, IntPtr x, IntPtr y, IntPtr width, IntPtr height, IntPtr flags);

		const int SWP_NOSIZE = 0x1, SWP_NOMOVE = 0x2, SWP_NOZORDER = 0x4, SWP_SHOWWINDOW = 0x40, SWP_HIDEWINDOW = 0x80;
		static readonly IntPtr HWND_TOPMOST = new IntPtr(-1), HWND_NOTOPMOST = new IntPtr(-2);

		[System.Runtime.InteropServices.DllImport(Library)]
		static extern void IdeHost_SetWindowPosProcedure(WindowPosProcedure procedure);

		WindowPosProcedure _WindowPos;

		/// <summary>Places the window as the flags say; 1, or 0 for a handle that is no window.</summary>
		IntPtr SetWindowPos(IntPtr window, IntPtr insertAfter, IntPtr x, IntPtr y, IntPtr width, IntPtr height, IntPtr flags)
		{
			Control control = window == IntPtr.Zero ? null : Control.FromHandle(window);
			if (control == null)
				return IntPtr.Zero;
			int options = Int(flags);
			if ((options & SWP_NOMOVE) == 0)
				control.Location = new Point(Int(x), Int(y));
			if ((options & SWP_NOSIZE) == 0)
				control.Size = new Size(Int(width), Int(height));
			Form form = control as Form;
			if (form != null && (options & SWP_NOZORDER) == 0 && (insertAfter == HWND_TOPMOST || insertAfter == HWND_NOTOPMOST))
				form.TopMost = insertAfter == HWND_TOPMOST;
			if ((options & SWP_SHOWWINDOW) != 0)
				control.Visible = true;
			else if ((options & SWP_HIDEWINDOW) != 0)
				control.Visible = false;
			return new IntPtr(1);
		}
	}
}
