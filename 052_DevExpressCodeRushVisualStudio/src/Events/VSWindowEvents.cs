/*
 * Forwards moves and resizes of the WPF application's main window to IVSEvents as window moved and
 * window size changed events. Each event carries the window and the bounds from GetWindowBounds.
 * Start hooks the handlers and Stop unhooks them; both do nothing when there is no current
 * Application or main window. The handlers read MainWindow again instead of using sender. They log
 * exceptions rather than letting them escape into WPF event dispatch.
 */
using System;
using System.Windows;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio.Helpers;
using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeRush.VisualStudio.Events {
    class VSWindowEvents {
        private readonly IVSEvents vsEvents;

        public VSWindowEvents(IVSEvents vsEvents) {
            this.vsEvents = vsEvents;
        }
        void HookEvents() {
            if (Application.Current == null)
                return;
            Window MainWindow = Application.Current.MainWindow;
            if (MainWindow == null)
                return;
            MainWindow.LocationChanged += ehMainWindowLocationChanged;
            MainWindow.SizeChanged += ehMainWindowSizeChanged;
        }
        /// <summary>
        /// Handlers are removed from whichever window is the main window when Stop runs, which must
        /// be the window they were added to.
        /// </summary>
        void UnHookEvents() {
            if (Application.Current == null)
                return;
            Window MainWindow = Application.Current.MainWindow;
            if (MainWindow == null)
                return;
            MainWindow.LocationChanged -= ehMainWindowLocationChanged;
            MainWindow.SizeChanged -= ehMainWindowSizeChanged;
        }

        /// <summary>
        /// Bounds are read at event time, so the event reports the window's position after the
        /// move.
        /// </summary>
        void ehMainWindowLocationChanged(object sender, EventArgs e) {
            try {
                if (Application.Current == null)
                    return;
                Window MainWindow = Application.Current.MainWindow;
                if (MainWindow == null)
                    return;
                Rect rect = MainWindow.GetWindowBounds();
                vsEvents.RaiseVisualStudioWindowMoved(new WindowMovedEventArgs(MainWindow, rect));
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }
        /// <summary>
        /// The SizeChangedEventArgs are not passed on; the new size comes from GetWindowBounds
        /// instead.
        /// </summary>
        void ehMainWindowSizeChanged(object sender, SizeChangedEventArgs e) {
            try {
                if (Application.Current == null)
                    return;
                Window MainWindow = Application.Current.MainWindow;
                if (MainWindow == null)
                    return;
                Rect rect = MainWindow.GetWindowBounds();
                vsEvents.RaiseVisualStudioWindowSizeChanged(new WindowSizeChangedEventArgs(MainWindow, rect));
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        public void Start() {
            HookEvents();
        }
        public void Stop() {
            UnHookEvents();
        }
    }
}
