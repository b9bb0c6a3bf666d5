/*
 * Describes a window being hooked, with all values read from its handle when they are set.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.Core
{
	public class HookWindowEventArgs : EventArgs
	{
		private HWND _Handle;
		private string _ClassName;
		private bool _IsModal;
		private Control _Control;
		internal HookWindowEventArgs()
		{
			ClearValues();
		}
		public HookWindowEventArgs(HWND handle)
		{
			SetValues(handle);
		}
		internal virtual void SetValues(HWND handle)
		{
			_Handle = handle;
			_ClassName = _Handle.ClassName;
			// Gives null when no WinForms control owns the handle.
			_Control = Control.FromHandle(_Handle);
			// Compared with the IDE monitor's modal window handle at the moment SetValues runs, so
			// IsModal is a snapshot.
			_IsModal = CodeRush.IDEMonitor.ModalWindowHandle == handle;
		}
    internal void ClearValues()
		{
			_Handle = HWND.Empty;
			_ClassName = null;
			_Control = null;
			_IsModal = false;
		}
		public string ClassName { get { return _ClassName; } }
		public Control Control { get { return _Control; } }
		public HWND Handle { get { return _Handle; } }
		public bool IsModal { get { return _IsModal; } }
	}
}
