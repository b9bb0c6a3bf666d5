using System;
using System.Windows;
using System.Windows.Interop;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>WPF windows and elements as the IDE integration reaches them: native handles, bounds, loading.</summary>
	public static partial class WindowExtensions {
		/// <summary>The native handle of the window (zero before it is shown).</summary>
		public static IntPtr GetHandle(this Window window) {
			return window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
		}

		/// <summary>The window's bounds on the screen, in device-independent units (its normal bounds while it is minimized).</summary>
		public static Rect GetWindowBounds(this Window window) {
			if (window == null)
				return Rect.Empty;
			if (window.WindowState == WindowState.Minimized)
				return window.RestoreBounds;
			return new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight);
		}

		public static Rect ToWPFRect(this System.Drawing.Rectangle rectangle) {
			return new Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		}

		/// <summary>Runs the action now when the element is loaded, else once when it is.</summary>
		public static void WaitForLoaded(this FrameworkElement element, Action action) {
			if (element == null || action == null)
				return;
			if (element.IsLoaded) {
				action();
				return;
			}
			RoutedEventHandler handler = null;
			handler = (sender, e) => {
				element.Loaded -= handler;
				action();
			};
			element.Loaded += handler;
		}
	}
}
