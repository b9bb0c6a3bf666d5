using System;
using System.Runtime.InteropServices;
using EnvDTE;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The IDE's main window and state as plug-ins reach them through CodeRush.IDE: its handle and
    /// window state, whether it is the active application, shows a modal window or an open menu,
    /// whether it debugs, and whether it is shutting down.
    /// </summary>
    public sealed class IDEServices : Service, System.Windows.Forms.IWin32Window
    {
        const uint GUI_SYSTEMMENUMODE = 0x00000008;

        [StructLayout(LayoutKind.Sequential)]
        struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct GUITHREADINFO
        {
            public int cbSize;
            public uint flags;
            public IntPtr hwndActive;
            public IntPtr hwndFocus;
            public IntPtr hwndCapture;
            public IntPtr hwndMenuOwner;
            public IntPtr hwndMoveSize;
            public IntPtr hwndCaret;
            public RECT rcCaret;
        }

        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool GetGUIThreadInfo(uint threadId, ref GUITHREADINFO info);

        internal IDEServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.IDE; }
        }

        Window MainWindow
        {
            get
            {
                DTE dte = CodeRush.ApplicationObject;
                return dte == null ? null : dte.MainWindow;
            }
        }

        /// <summary>
        /// The handle of the IDE's main window; zero outside the IDE.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                Window main = MainWindow;
                return main == null ? IntPtr.Zero : main.HWnd;
            }
        }

        public vsWindowState WindowState
        {
            get
            {
                Window main = MainWindow;
                return main == null ? vsWindowState.vsWindowStateNormal : main.WindowState;
            }
        }

        /// <summary>
        /// Whether the foreground window belongs to the IDE's process.
        /// </summary>
        public bool IsActive
        {
            get
            {
                IntPtr foreground = GetForegroundWindow();
                if (foreground == IntPtr.Zero)
                    return false;
                uint processId;
                GetWindowThreadProcessId(foreground, out processId);
                return processId == (uint)System.Diagnostics.Process.GetCurrentProcess().Id;
            }
        }

        public bool IsModal
        {
            get { return CodeRush.IDEMonitor != null && CodeRush.IDEMonitor.ModalWindowHandle.Handle != IntPtr.Zero; }
        }

        public bool IsMenuActive
        {
            get { return CodeRush.IDEMonitor != null && CodeRush.IDEMonitor.IsMenuActive; }
        }

        /// <summary>
        /// Whether the system menu of the IDE's main window is open, as the main window's thread
        /// reports it.
        /// </summary>
        public bool IsSysMenuActive
        {
            get
            {
                IntPtr handle = Handle;
                if (handle == IntPtr.Zero)
                    return false;
                uint processId;
                uint threadId = GetWindowThreadProcessId(handle, out processId);
                GUITHREADINFO info = new GUITHREADINFO();
                info.cbSize = Marshal.SizeOf(typeof(GUITHREADINFO));
                return GetGUIThreadInfo(threadId, ref info) && (info.flags & GUI_SYSTEMMENUMODE) != 0;
            }
        }

        public IDEMode Mode
        {
            get
            {
                DTE dte = CodeRush.ApplicationObject;
                return dte != null && dte.Mode == vsIDEMode.vsIDEModeDebug ? IDEMode.Debug : IDEMode.Design;
            }
        }

        public bool ShuttingDown
        {
            get { return CodeRush.IDEMonitor != null && CodeRush.IDEMonitor.ShuttingDown; }
        }
    }
}
