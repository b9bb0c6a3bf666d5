/*
 * Creates a hidden message-only window that forwards clipboard notifications to an
 * IClipboardMonitor. Listening starts only once Enabled is set to true, which registers the window
 * as a clipboard format listener. Setting it back to false unregisters the window.
 * WM_CLIPBOARDUPDATE and WM_DESTROYCLIPBOARD both reach the monitor's DoChange. Dispose turns
 * listening off and destroys the handle once.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.Win32 {
    public class ClipboardWindow : NativeWindow, IDisposable {
        bool disposed;
        bool enabled;
        IClipboardMonitor monitor;

        public ClipboardWindow(IClipboardMonitor monitor) {
            this.monitor = monitor;
            CreateParams cp = new CreateParams();
            // Parenting to HWND_MESSAGE gives a message-only window, which has no visible UI but
            // can still receive the clipboard messages.
            cp.Parent = NativeMethods.HWND_MESSAGE;
            CreateHandle(cp);
        }
        ~ClipboardWindow() {
            Dispose(false);
        }
        protected virtual void Dispose(bool disposing) {
            if (!disposed) {
                // From the finalizer, disposing is false, so unregistering is skipped and only the
                // handle is destroyed.
                if (disposing) 
                    Enabled = false;
                DestroyHandle();
                disposed = true;
            }
        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        void Install() {
            try {
                // Failures are logged rather than thrown, and enabled is already true here, so a
                // failed registration still leaves Enabled reporting true.
                if (!NativeMethods.Service.AddClipboardFormatListener(this)) 
                    Log.SendError("Can not add clipboard format listener!");
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }
        void Uninstall() {
            try {
                if (!NativeMethods.Service.RemoveClipboardFormatListener(this)) 
                    Log.SendError("Can not remove clipboard format listener!");
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }
        void ClipboardChanged() {
            Log.SendInfo("ClipboardChanged");
            // With a null monitor, changes are only logged.
            if (monitor != null)
                monitor.DoChange();
        }
        protected override void WndProc(ref Message aMsg) {
            ProcessWindowMessage(ref aMsg);
        }
        internal void ProcessWindowMessage(ref Message aMsg) {
            switch ((WindowMessage)aMsg.Msg) {
                case WindowMessage.WM_DESTROYCLIPBOARD:
                    ClipboardChanged();
                    break;
                case WindowMessage.WM_CLIPBOARDUPDATE:
                    ClipboardChanged();
                    break;
                // Unregisters the listener while the handle still exists.
                case WindowMessage.WM_DESTROY:
                    Enabled = false;
                    break;
                default:
                    base.WndProc(ref aMsg);
                    break;
            }
        }
        public bool Enabled {
            get { return enabled; }
            set {
                // Assigning the current value does nothing, so setting false twice calls Uninstall
                // only once.
                if (enabled == value) return;
                enabled = value;
                if (enabled) {
                    Log.SendInfo("ClipboardWindow Enabled");
                    Install();
                } else {
                    Log.SendInfo("ClipboardWindow Disabled");
                    Uninstall();
                }
            }
        }
    }
}
