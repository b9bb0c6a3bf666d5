/*
 * Creates a WPF child window inside a given native parent, with a Grid as its root, and exposes
 * that window's position, size and visibility through Win32 calls. The constructor builds the
 * window; callers then fill Host and set Bounds and Visible.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Win32.API;
using WinMediaColor = System.Windows.Media.Color;
using WinSystemColors = System.Windows.SystemColors;

namespace CynoLin {
	public class StatusBarContainer {
		IntPtr Handle { get; set; }

		public StatusBarContainer(IntPtr parent) {
			CreateControl(parent);
		}
		void CreateControl(IntPtr parent) {
			HwndSourceParameters param = new HwndSourceParameters("CRStatusBarWndSource") {
				ParentWindow = parent,
				WindowStyle = (int)(WS.Visible | WS.Child)
			};
			HwndSource source = new HwndSource(param);
			// Lets the window size itself to the content of the Grid.
			source.SizeToContent = SizeToContent.WidthAndHeight;
			if(source.CompositionTarget != null)
				source.CompositionTarget.BackgroundColor = WinSystemColors.ControlColor;
			Handle = source.Handle;
			Host = new Grid();
			source.RootVisual = Host;
		}

		public Rectangle Bounds {
			get {
				HWND hwnd = new HWND(Handle);
				return hwnd.WindowRect;
			}
			set {
				NativeMethods.SetWindowPos((HWND)Handle, HWND.Empty, value.X, value.Y, value.Width, value.Height, WindowPosFlags.NoZOrder | WindowPosFlags.NoActivate);
			}
		}
		public bool Visible {
			get {
				HWND hwnd = new HWND(Handle);
				return !hwnd.IsEmpty && NativeMethods.IsWindowVisible(hwnd);
			}
			set {
				// NoMove, NoSize and NoZOrder make the zero coordinates irrelevant, so only the
				// show or hide flag changes the window.
				NativeMethods.SetWindowPos((HWND)Handle, IntPtr.Zero, 0, 0, 0, 0, WindowPosFlags.NoMove | WindowPosFlags.NoSize | WindowPosFlags.NoZOrder | WindowPosFlags.NoActivate | WindowPosFlags.FrameChanged | WindowPosFlags.NoOwnerZOrder | (value ? WindowPosFlags.ShowWindow : WindowPosFlags.HideWindow));
			}
		}

		public Grid Host { get; private set; }
	}
}
