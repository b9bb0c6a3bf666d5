using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Tells the user of an unexpected error, over the IDE's main window when an owner is set.
	/// </summary>
	public static class ExceptionDialog {
		static EnvDTE.DTE _Owner;

		public static void SetOwner(EnvDTE.DTE owner) {
			_Owner = owner;
		}
		public static void Show(Exception exception) {
			Show(exception == null ? string.Empty : exception.Message, exception);
		}
		public static void Show(string message, Exception exception) {
			Log.SendException(message, exception);
			string text = exception == null ? message : message + Environment.NewLine + Environment.NewLine + exception;
			IWin32Window owner = null;
			try {
				if (_Owner != null && _Owner.MainWindow != null)
					owner = new OwnerWindow(new IntPtr((long)_Owner.MainWindow.HWnd));
			} catch (Exception) {
			}
			MessageBox.Show(owner, text, "ZenmeRix", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		class OwnerWindow : IWin32Window {
			readonly IntPtr _Handle;
			public OwnerWindow(IntPtr handle) {
				_Handle = handle;
			}
			public IntPtr Handle { get { return _Handle; } }
		}
	}
}
