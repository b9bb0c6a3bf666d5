using System;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Win32.Interfaces;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Watches the IDE's own state that no IDE event tells: whether one of its menus is open (from
    /// the menu shown and hidden events) and which modal window it shows (from the window
    /// activations the hook monitor reports), and whether the IDE is shutting down.
    /// </summary>
    sealed class IDEMonitor : Monitor
    {
        int _OpenMenuCount;
        HWND _ModalWindowHandle;
        bool _ShuttingDown;

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool IsWindowEnabled(IntPtr hWnd);

        protected internal override void InitializeMonitor(InitializeCause cause)
        {
            _OpenMenuCount = 0;
            _ShuttingDown = false;
            EventNexus.MenuShown += ehMenuShown;
            EventNexus.MenuHidden += ehMenuHidden;
            EventNexus.BeginShutdown += ehBeginShutdown;
        }

        protected internal override void FinalizeMonitor(FinalizeCause cause)
        {
            EventNexus.MenuShown -= ehMenuShown;
            EventNexus.MenuHidden -= ehMenuHidden;
            EventNexus.BeginShutdown -= ehBeginShutdown;
        }

        protected internal override string Name
        {
            get { return "IDEMonitor"; }
        }

        void ehMenuShown(IAccessible menu)
        {
            _OpenMenuCount++;
        }

        void ehMenuHidden(IAccessible menu)
        {
            if (_OpenMenuCount > 0)
                _OpenMenuCount--;
        }

        void ehBeginShutdown()
        {
            _ShuttingDown = true;
        }

        /// <summary>
        /// Called for each window the IDE activates: the window is the IDE's modal window while the
        /// IDE's main window is disabled behind it; activating the main window itself, or any window
        /// while the main window is enabled, clears it.
        /// </summary>
        internal void SetModalWindow(HWND handle)
        {
            IntPtr ideHandle = CodeRush.IDE == null ? IntPtr.Zero : CodeRush.IDE.Handle;
            bool modal = ideHandle != IntPtr.Zero && handle.Handle != ideHandle && !IsWindowEnabled(ideHandle);
            _ModalWindowHandle = modal ? handle : new HWND(IntPtr.Zero);
        }

        public bool IsMenuActive
        {
            get { return _OpenMenuCount > 0; }
        }

        public HWND ModalWindowHandle
        {
            get { return _ModalWindowHandle; }
        }

        public bool ShuttingDown
        {
            get { return _ShuttingDown; }
        }
    }
}
