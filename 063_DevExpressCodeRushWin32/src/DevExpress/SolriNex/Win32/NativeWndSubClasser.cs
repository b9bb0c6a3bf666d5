using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Win32 {
	/// <summary>
	/// A native window that subclasses an existing handle (AssignHandle) and lets go of it when
	/// disposed; descendants release their handle in Dispose(bool) and then call OnDisposed.
	/// </summary>
	public abstract class NativeWndSubClasser : NativeWindow, IDisposable {
		public event EventHandler Disposed;

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing) {
			if(disposing)
				OnDisposed();
		}
		protected void OnDisposed() {
			EventHandler handler = Disposed;
			if(handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
