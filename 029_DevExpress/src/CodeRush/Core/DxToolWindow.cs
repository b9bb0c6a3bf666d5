namespace DevExpress.CodeRush.Core {
	using System;
	using System.Runtime.InteropServices;
	using Microsoft.VisualStudio.Shell;
	using DevExpress.CodeRush.Diagnostics.ToolWindows;
	using ToolWindowsLog = DevExpress.CodeRush.Diagnostics.ToolWindows.Log;
	using System.ComponentModel.Design;
	using System.Windows.Forms;
	/// <summary>
	/// This class implements the tool window exposed by this package and hosts a user control.
	///
	/// In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
	/// usually implemented by the package implementer.
	///
	/// This class derives from the ToolWindowPane class provided from the MPF in order to use its
	/// implementation of the IVsWindowPane interface.
	/// </summary>
	public class DxToolWindow : ToolWindowPane {
		private const int WM_KEYDOWN = 0x0100;
		// This is the user control hosted by the tool window; it is exposed to the base class 
		// using the Window property. Note that, even if this class implements IDispose, we are
		// not calling Dispose on this object. This is because ToolWindowPane calls Dispose on 
		// the object returned by the Window property.
		private ToolWindowShim _Control;
		/// <summary>
		/// Standard constructor for the tool window.
		/// </summary>
		public DxToolWindow()
			: base(null) {
			// Set the image that will appear on the tab of the window frame
			// when docked with an other window
			// The resource ID correspond to the one defined in the resx file
			// while the Index is the offset in the bitmap strip. Each image in
			// the strip being 16x16.
			this.BitmapResourceID = 300;
			// _Control is created once per pane and returned by Window, and the base class
			// disposes it.
			this.BitmapIndex = 0;
			_Control = new ToolWindowShim();

		}
		public ToolWindowShim GetControl() {
			return _Control;
		}


		[DllImport("user32.dll")]
		private static extern short GetKeyState(int keyCode);
		/// <summary>
		/// Returns true only for a Tab key-down while GetKeyState(17) is negative, which means that
		/// key is held. For WM_KEYDOWN, WParam holds the virtual-key code. Exceptions are logged
		/// and treated as no match.
		/// </summary>
		private bool CheckForCtrlTabKeyDown(ref Message m) {
			if (m.Msg == WM_KEYDOWN) {
				try {
					if ((m.WParam == (IntPtr)(int)Keys.Tab)) {
						if ((GetKeyState(17) < 0)) {
							return true;
						}
					}
				}
				catch(Exception ex) {
					ToolWindowsLog.SendException(ex);
				}
			}
			return false;
		}
		protected override bool PreProcessMessage(ref Message m) {
			
			// Skipping the base call leaves this key combination unhandled by the pane.
			if(this.CheckForCtrlTabKeyDown(ref m))
				return false;
			return base.PreProcessMessage (ref m);
		}
		/// <summary>
		/// This property returns the handle to the user control that should
		/// be hosted in the Tool Window.
		/// </summary>
		override public System.Windows.Forms.IWin32Window Window {
			get {
				return _Control;
			}
		}
	}
}
