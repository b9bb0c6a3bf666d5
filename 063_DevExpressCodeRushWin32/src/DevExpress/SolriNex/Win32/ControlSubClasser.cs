/*
 * Keeps a NativeWndSubClasser attached to a WinForms control's current window handle for as long
 * as the control lives. The constructor subscribes to HandleCreated and HandleDestroyed and
 * attaches an existing handle at once, so handle recreation re-attaches automatically. Dispose
 * undoes both subscriptions.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Win32 {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ControlSubClasser : NativeWndSubClasser {
		private System.Windows.Forms.Control _Control;

		public ControlSubClasser(System.Windows.Forms.Control control) {
			if (control == null) {
				throw new ArgumentNullException("control");
			}
			_Control = control;

			//Init Events
			control.HandleCreated += new EventHandler(ehControl_HandleCreated);
			control.HandleDestroyed += new EventHandler(ehControl_HandleDestroyed);

			// Without this, a control whose handle already exists would stay unattached until it
			// recreated its handle.
			if (control.IsHandleCreated) {
				//if this instance is associated with a controls that has already created a window handle, subclass immediately.
				AssignHandle(control.Handle);
			}
		}

		#region Events
		private void ehControl_HandleCreated(object aSender, EventArgs ea) {
			AssignHandle(_Control.Handle);
		}

		private void ehControl_HandleDestroyed(object aSender, EventArgs ea) {
			ReleaseHandle();
		}
		#endregion Events

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if(_Control != null) {
					// ReleaseHandle runs only when a handle exists, but both handlers are removed
					// either way so the control stops calling into this instance.
					if (_Control.IsHandleCreated) {
						ReleaseHandle();
					} 

					//Fini Events
					_Control.HandleCreated -= new EventHandler(ehControl_HandleCreated);
					// A new delegate for the same method and target compares equal, so this
					// removes the handler added in the constructor.
					_Control.HandleDestroyed -= new EventHandler(ehControl_HandleDestroyed);
				}

				OnDisposed();
			}
		}

		public System.Windows.Forms.Control Control {
			get { return _Control; }
		}
	}

}
