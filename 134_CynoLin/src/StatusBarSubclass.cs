/*
 * Subclasses the native msctls_statusbar32 inside Visual Studio's VsStatusBar window and makes
 * room at its right end for a WPF StatusBarContainer. Each SB_SETPARTS message is rewritten so
 * every part moves left by the container width plus a 20-pixel gap. One extra part is appended
 * that ends where the container starts, and the container is then moved there and shown. When the
 * container's Grid changes size, Update sends WM_SIZE to the status bar's parent and to the status
 * bar so they lay out again.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using DevExpress.CodeRush.Diagnostics.ToolWindows;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Win32.API;
using PointF = System.Drawing.PointF;
using Size = System.Drawing.Size;
using WinMediaColor = System.Windows.Media.Color;
using WinMouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace CynoLin {
	public class StatusBarSubclass: NativeWindow {
		const int SB_SETPARTS = 0x404;
		const int SIZE_MAXSHOW = 3;
		StatusBarContainer _Container;
		public StatusBarSubclass(HWND statusBar) {
			// The handle must be assigned before the container is built, because it becomes the
			// container's parent window.
			AssignHandle(statusBar);
			_Container = new StatusBarContainer(Handle);
			HookContainerEvenets(_Container);
			Update();
		}
		/// <summary>
		/// Depth-first search: walks the child list with Child and NextSibling, searching each
		/// child's subtree before its next sibling when checkDeepLevels is set, and returns the
		/// first match or Empty.
		/// </summary>
		static HWND FindCustomWindowInChildren(HWND hwnd, Predicate<HWND> windowCheck, bool checkDeepLevels) {
			if(hwnd.IsEmpty || windowCheck == null) return HWND.Empty;
			HWND wnd = hwnd.GetWindow(WindowRelationship.Child);
			while(!wnd.IsEmpty) {
				if(windowCheck(wnd)) return wnd;
				if(checkDeepLevels) {
					HWND child = FindCustomWindowInChildren(wnd, windowCheck, true);
					if(!child.IsEmpty) return child;
				}
				wnd = wnd.GetWindow(WindowRelationship.NextSibling);
			}
			return HWND.Empty;
		}
		static HWND FindStatusBarWindow(HWND hwnd) {
			HWND statusBar = FindCustomWindowInChildren(hwnd, delegate(HWND wnd) { return !wnd.IsEmpty && wnd.ClassName == "VsStatusBar"; }, true);
			if(statusBar.IsEmpty) return HWND.Empty;
			// Only direct children of VsStatusBar are checked for the native status bar.
			return FindCustomWindowInChildren(statusBar, delegate(HWND wnd) { return !wnd.IsEmpty && wnd.ClassName == "msctls_statusbar32"; }, false);
		}
		void HookContainerEvenets(StatusBarContainer container) {
			if(container == null) return;
			Grid host = container.Host;
			if(host != null) host.SizeChanged += new SizeChangedEventHandler(host_SizeChanged);
		}
		void UpdateSize(HWND handle) {
			if(handle.IsEmpty) return;
			Rectangle clientRect = NativeMethods.GetClientRect(handle);
			// WM_SIZE packs height in the high word and width in the low word. For example, 800 by
			// 22 gives 0x00160320.
			int param = (clientRect.Height << 16) | clientRect.Width;
			NativeMethods.SendMessage(handle, WM.SIZE, new IntPtr(SIZE_MAXSHOW), new IntPtr(param));
			// If a Windows Forms control owns the handle, its layout is run as well.
			System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle(handle);
			if(control != null) control.PerformLayout();
		}
		Size GetContainerSize(StatusBarContainer container) {
			if(container == null || container.Host == null) return Size.Empty;
			FrameworkElement host = container.Host;
			return new Size((int)host.ActualWidth, (int)host.ActualHeight);
		}
		void host_SizeChanged(object sender, SizeChangedEventArgs e) {
			Update();
		}
		protected virtual bool OnSetParts(Size containerSize, ref Message m, out Rectangle containerBounds) {
			containerBounds = Rectangle.Empty;
			int partsCount = (int)m.WParam;
			// A message with no parts or no array passes through unchanged and leaves
			// containerBounds empty, so WndProc does not move the container.
			if(partsCount == 0 || m.LParam == IntPtr.Zero)
				return false;
			int[] parts = new int[partsCount];
			System.Runtime.InteropServices.Marshal.Copy(m.LParam, parts, 0, partsCount);
			System.Collections.Generic.List<int> partsList = new System.Collections.Generic.List<int>(parts);
			int gap = 20;
			int containerWidth = containerSize.Width;
			for(int i = 0; i < partsList.Count; i++) {
				int part = partsList[i];
				// Part values are right edges. With a container width of 80 and the gap of 20,
				// parts 200 and 500 become 100 and 400.
				part -= containerWidth + gap;
				partsList[i] = part;
			}
			Rectangle rect = NativeMethods.GetClientRect((HWND)Handle);
			int containerOffset = 2;
			// With a client width of 600, that example puts the container at x 500, and appending
			// 500 makes the new last part end exactly there. The 2-pixel offset moves the
			// container down from the top edge.
			containerBounds = new Rectangle(rect.Right - (containerWidth + gap), rect.Top + containerOffset, containerWidth, rect.Height);
			partsList.Add(containerBounds.Left);
			int[] newParts = partsList.ToArray();
			// The rewritten array lives in task memory only for the synchronous base call and is
			// freed right after it.
			IntPtr array = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(newParts[0]) * newParts.Length);
			System.Runtime.InteropServices.Marshal.Copy(newParts, 0, array, newParts.Length);
			m.LParam = array;
			m.WParam = (IntPtr)newParts.Length;
			base.WndProc(ref m);
			System.Runtime.InteropServices.Marshal.FreeCoTaskMem(array);
			// Returning true tells WndProc that the message has already been forwarded.
			return true;
		}

		protected override void WndProc(ref Message m) {
			try {
				bool handled = false;
				if(m.Msg == SB_SETPARTS && _Container != null) {
					Size containerSize = GetContainerSize(_Container);
					Rectangle containerBounds;
					handled = OnSetParts(containerSize, ref m, out containerBounds);
					if(!containerBounds.IsEmpty && _Container != null) {
						_Container.Bounds = containerBounds;
						_Container.Visible = true;
					}
				}
				if(!handled)
					base.WndProc(ref m);
			}
			catch(Exception ex) {
				// Exceptions are logged instead of leaving the window procedure.
				Log.SendException(ex);
			}
		}
		public static StatusBarSubclass FromWnd(HWND wnd) {
			HWND statusBar = FindStatusBarWindow(wnd);
			if(statusBar.IsEmpty) return null;
			return new StatusBarSubclass(statusBar);
		}
		public void Update() {
			if (Handle == IntPtr.Zero)
				return;
			// Resizes the parent first, then the status bar itself.
			UpdateSize(NativeMethods.GetParent(Handle));
			UpdateSize(Handle);
		}
		public Grid Host {
			get {
				if(_Container == null) return null;
				return _Container.Host;
			}
		}
	}
}
