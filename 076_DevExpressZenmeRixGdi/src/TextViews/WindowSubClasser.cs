/*
 * Replaces a window's procedure with a managed one and restores the previous procedure when the
 * window is finally destroyed. Each message goes first to PreWindowProc handlers, which may supply
 * a result and skip the original procedure. It then goes to the original procedure and to
 * PostWindowProc handlers. Both events are raised only while Enabled is true, and it stays false
 * until Enable is called. Derived classes get callbacks around WM_CREATE, WM_DESTROY and
 * WM_NCDESTROY, and unhooking removes the instance from WindowSubClassManager.
 */
using System;
using System.Runtime.InteropServices;
using CharSet = System.Runtime.InteropServices.CharSet;

using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.TextViews;

namespace DevExpress.ZenmeRix.Gdi.TextViews
{
    internal abstract class WindowSubClasser
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        /// <summary>
        /// This overload takes a managed delegate, which the marshaller turns into a function
        /// pointer for the window to call.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        private static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, WindowProc dwNewLong);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam);

        private HWND _Handle;
        private bool _Enabled;

        public event PreWindowProcEventHandler PreWindowProc;
        public event PostWindowProcEventHandler PostWindowProc;

        /// <summary>
        /// This field keeps the delegate reachable while the window holds its pointer.
        /// _OldWindowProc stores the replaced procedure so messages can be forwarded to it and it
        /// can be restored.
        /// </summary>
        private WindowProc _WindowProc;
        private IntPtr _OldWindowProc;

        private const int GWL_WNDPROC = -4;

        private delegate IntPtr WindowProc(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam);

        protected abstract string ClassName { get; }

        public WindowSubClasser(HWND handle)
        {
            // Both checks run before hooking. ClassName is a virtual call made from this
            // constructor, so an override must not depend on derived-class fields.
            if (handle.IsEmpty)
                throw new ArgumentException("Handle cannot be empty.", "handle");
            if (handle.ClassName != ClassName)
                throw new ArgumentException(string.Format("Class name of handle must be '{0}'.", ClassName), "handle");
            _Handle = handle;
            Hook();
        }

        private void Hook()
        {
            if (_WindowProc != null)
                return;
            _WindowProc = new WindowProc(WndProc);
            // SetWindowLong returns the previous procedure, and WndProc forwards messages to it.
            _OldWindowProc = SetWindowLong((IntPtr)_Handle, GWL_WNDPROC, _WindowProc);
        }

        private void Unhook()
        {
            if (_WindowProc == null)
                return;
            SetWindowLong((IntPtr)_Handle, GWL_WNDPROC, _OldWindowProc);
            _WindowProc = null;
            _OldWindowProc = IntPtr.Zero;
            WindowSubClassManager.RemoveSubClass((IntPtr)_Handle);
        }

        private IntPtr WndProc(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
        {
            // A message that arrives before the old procedure is known would have nowhere to be
            // forwarded, so this throws.
            if (_WindowProc == null || _OldWindowProc == IntPtr.Zero)
                throw new InvalidOperationException("TextEditPaneSubClasser.WndProc called before hooking was completed.");
            // Derived classes hear of WM_DESTROY before the original procedure handles it.
            if ((WindowMessage)uMsg == WindowMessage.WM_DESTROY)
                OnBeforeWindowDestroy();
            IntPtr retVal = IntPtr.Zero;
            bool cancelDefault = false;
            if (_Enabled)
                OnPreWindowProc(hWnd, (WindowMessage)uMsg, wParam, lParam, ref retVal, ref cancelDefault);
            if (!cancelDefault)
            {
                retVal = CallOldWindowProc(hWnd, uMsg, wParam, lParam);
                if (_Enabled)
                    OnPostWindowProc(hWnd, (WindowMessage)uMsg, wParam, lParam, ref retVal);
            }
            // Creation callbacks fire only after the original procedure has processed WM_CREATE.
            if ((WindowMessage)uMsg == WindowMessage.WM_CREATE)
            {
                if (DevExpress.CodeRush.Core.CodeRush.Initialized)
                    OnInitialized();
                OnWindowCreate();
            }
            // WM_NCDESTROY is a window's last message. The derived class is notified first, then
            // the old procedure is restored and the manager entry removed.
            if ((WindowMessage)uMsg == WindowMessage.WM_NCDESTROY)
            {
                OnWindowDestroy();
                Unhook();
            }
            return retVal;
        }

        /// <summary>
        /// If the call throws, this retries the original procedure up to five times and logs each
        /// exception, returning zero after the fifth failure. For example, two throws followed by a
        /// success return that result with count at 2.
        /// </summary>
        private IntPtr CallOldWindowProc(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
        {
            IntPtr retVal = IntPtr.Zero;
            int count = 0;
            bool error = true;
            while (error && count < 5)
            {
                try
                {
                    error = false;
                    retVal = CallWindowProc(_OldWindowProc, hWnd, uMsg, wParam, lParam);
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                    count++;
                    error = true;
                }
            }
            if (count == 5)
                retVal = IntPtr.Zero;
            return retVal;
        }

        protected virtual void OnInitialized()
        { }

        protected virtual void OnWindowCreate()
        { }

        protected virtual void OnBeforeWindowDestroy()
        { }

        protected virtual void OnWindowDestroy()
        { }

        protected virtual void OnPreWindowProc(IntPtr hWnd, WindowMessage uMsg, IntPtr wParam, IntPtr lParam, ref IntPtr lResult, ref bool cancelDefault)
        {
            if (PreWindowProc != null)
                PreWindowProc(hWnd, uMsg, wParam, lParam, ref lResult, ref cancelDefault);
        }

        protected virtual void OnPostWindowProc(IntPtr hWnd, WindowMessage uMsg, IntPtr wParam, IntPtr lParam, ref IntPtr lResult)
        {
            if (PostWindowProc != null)
                PostWindowProc(hWnd, uMsg, wParam, lParam, ref lResult);
        }

        public void Enable()
        {
            _Enabled = true;
        }

        public void Disable()
        {
            _Enabled = false;
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        public HWND Handle
        {
            get { return _Handle; }
        }
    }
}
