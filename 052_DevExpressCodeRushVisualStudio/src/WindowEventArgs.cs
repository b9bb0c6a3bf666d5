/*
 * Event data pairing a WPF window with a bounds rectangle, both fixed at construction, plus two
 * subclasses that add no state and only name whether the window moved or was resized. Every type
 * accepts either a Rect or separate integer coordinates. The coordinates become a Rect with x and
 * y as the top-left corner and the given width and height.
 */
using System;
using System.Windows;

namespace DevExpress.CodeRush.VisualStudio {
    public class WindowEventArgs : EventArgs {
        /// <summary>
        /// A negative width or height makes the Rect constructor throw an ArgumentException.
        /// </summary>
        public WindowEventArgs(Window window, int x, int y, int width, int height) : this(window, new Rect(x, y, width, height)) { }
        public WindowEventArgs(Window window, Rect bounds) {
            Window = window;
            Bounds = bounds;
        }
        public Window Window { get; private set; }
        public Rect Bounds { get; private set; }
    }

    public class WindowMovedEventArgs : WindowEventArgs {
        public WindowMovedEventArgs(Window window, int x, int y, int width, int height) : base(window, new Rect(x, y, width, height)) { }
        public WindowMovedEventArgs(Window window, Rect bounds) : base(window, bounds) { }
    }
    public class WindowSizeChangedEventArgs : WindowEventArgs {
        public WindowSizeChangedEventArgs(Window window, int x, int y, int width, int height) : base(window, new Rect(x, y, width, height)) { }
        public WindowSizeChangedEventArgs(Window window, Rect bounds) : base(window, bounds) { }
    }
}
