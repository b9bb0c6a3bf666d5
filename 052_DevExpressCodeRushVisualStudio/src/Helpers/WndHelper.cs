/*
 * Finds Visual Studio tool window frames by GUID and reaches into what they host.
 * FindToolWindowFrame asks the shell's IVsUIShell for the frame, and FindToolWindow can activate
 * it through a reflected ActivateOwnerDockedWindow method. GetToolWindowContent reads the frame's
 * FrameView and follows Child or Content properties down until it meets an object of the wanted
 * type that passes the predicate. With an HwndHost found that way, the native handle of its first
 * child window is returned at once or passed to a callback once the host has loaded. The remaining
 * members list open DTE windows and on-screen frames and test window ownership and bounds.
 */
using System;
using EnvDTE;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Win32.Structs;
using DevExpress.CodeRush.Wpf;
using System.Windows.Interop;
using System.Windows;
using System.Reflection;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;


namespace DevExpress.CodeRush.VisualStudio.Helpers {
	public class WndHelper
	{
		WndHelper()
		{
		}

		/// <summary>
		/// Child is tried before Content, so an object exposing both is followed through Child. The
		/// result is true even when the value read is null, and that null ends the walk in
		/// GetToolWindowContent on its next test.
		/// </summary>
		static bool TryGetContent(object target, out object content)
		{
			content = null;
			if (target == null)
				return false;
			PropertyInfo property = target.GetType().GetProperty("Child");
			if (property == null)
				property = target.GetType().GetProperty("Content");
			if (property == null)
				return false;
			content = property.GetValue(target, null);
			return true;
		}

		public static bool ShowToolWindow(Guid guid)
		{
			var window = FindToolWindow(guid, true);
			return window != null;
		}

		public static IVsWindowFrame FindToolWindowFrame(Guid guid)
		{
			IVsWindowFrame frame;
			var services = VSServices.Instance;
			if (services == null)
				return null;
			IVsUIShell uiShell = services.VsUIShell;
			if (uiShell == null)
				return null;
			try
			{
				uiShell.FindToolWindow(0x00080000, ref guid, out frame);
			}
			catch (Exception ex)
			{
				// Any exception from the shell is logged and reported to callers as a null frame.
				CodeRush.Platform.Diagnostics.Log.SendException(ex);
				return null;
			}
			return frame;
		}

		public static bool ToolWindowFrameIsVisible(Guid guid)
		{
			var windowFrame = FindToolWindowFrame(guid);
			// Only an S_OK result from IsVisible counts as visible.
			return windowFrame != null && windowFrame.IsVisible() == VSConstants.S_OK;
		}

		public static object FindToolWindow(Guid guid, bool activate)
		{
			object windowFrame = FindToolWindowFrame(guid);
			if (windowFrame == null)
				return null;
			if (activate)
			{
				// The method is found by reflection on the frame's runtime type; when it is
				// absent, the frame is returned without being activated.
				MethodInfo method = windowFrame.GetType().GetMethod("ActivateOwnerDockedWindow");
				if (method != null)
					method.Invoke(windowFrame, null);
			}
			return windowFrame;
		}

		public static HwndHost FindToolWindowHost(Guid guid, bool activate)
		{
			return GetToolWindowContent(guid,
				(content) =>
				{
					return content != null && content is HwndHost;
				},
				activate) as HwndHost;
		}

		public static object GetToolWindowContent(Guid guid, Predicate<object> predicate, bool activate)
		{
			return GetToolWindowContent<object>(guid, predicate, activate);
		}

		public static T GetToolWindowContent<T>(Guid guid, Predicate<T> predicate, bool activate) where T : class
		{
			object window = FindToolWindow(guid, activate);
			if (window == null)
				return default(T);
			PropertyInfo prop = window.GetType().GetProperty("FrameView");
			if (prop == null)
				return default(T);
			object contentRoot = prop.GetValue(window, null);
			if (contentRoot == null)
				return default(T);
			// Each pass reads one level deeper, and an object of type T that fails the predicate
			// is still descended into. For T as HwndHost and a chain FrameView → A → host, the
			// first pass reads A, which fails the type test, and the second pass returns host.
			object request = contentRoot;
			while (request != null)
			{
				object content;
				bool res = TryGetContent(request, out content);
				if (!res)
					break;
				if (content is T)
				{
					T t = (T)content;
					if (predicate == null || predicate(t))
						return t;
				}
				request = content;
			}
			return default(T);
		}

		public static IntPtr GetToolWindowContentHandle(Guid guid, bool activate)
		{
			HwndHost host = FindToolWindowHost(guid, activate);
			if (host == null)
				return IntPtr.Zero;
			return WindowHelper.GetFirstChild(host.Handle);
		}

		public static void GetToolWindowContentHandle(Guid guid, bool activate, Action<IntPtr> callback)
		{
			HwndHost host = FindToolWindowHost(guid, activate);
			if (host == null)
				return;
			// The callback runs only through WaitForLoaded, and not at all when no host is found.
			host.WaitForLoaded(
				() =>
				{
					IntPtr handle = WindowHelper.GetFirstChild(host.Handle);
					callback(handle);
				});
		}

		public static global::EnvDTE.Window GetWindowFromWindowFrame(IVsWindowFrame frame)
		{
			if (frame == null)
				return null;
			object docView;
			frame.GetProperty((int)__VSFPROPID.VSFPROPID_ExtWindowObject, out docView);
			return docView as global::EnvDTE.Window;
		}

		public static IEnumerable<global::EnvDTE.Window> GetOpenedWindows()
		{
			var windows = new List<global::EnvDTE.Window>();
			IVsServices services = VSServices.Instance;
			if (services == null)
				return windows;
			foreach (global::EnvDTE.Window wnd in services.DTE.Windows)
				windows.Add(wnd);
			return windows;
		}

		public static IEnumerable<IVsWindowFrame> GetOpenedWindowFrames()
		{
			var windows = GetOpenedWindows();
			foreach (var wnd in windows)
			{
				if (!wnd.Visible)
					continue;
				// The Guid constructor throws when ObjectKind is not a GUID string.
				var frame = FindToolWindowFrame(new Guid(wnd.ObjectKind));
				if (frame == null)
					continue;
				int pboolShow;
				frame.IsOnScreen(out pboolShow);
				if (pboolShow == 1)
					yield return frame;
			}
		}

		public static bool IsParentedByMainWindow(IntPtr handle)
		{
			var window = System.Windows.Application.Current.MainWindow;
			if (window == null)
				return false;
			var winHandle = window.GetHandle();
			var parentHandle = WindowHelper.GetParent(handle);
			// The owner handle from WindowHelper.GetParent must be non-zero and equal to the main
			// WPF window's handle.
			return parentHandle != IntPtr.Zero && parentHandle == winHandle;
		}

		public static Rect GetWindowBounds(IntPtr hWnd)
		{
			var rect = WindowHelper.GetWindowBounds(hWnd);
			return rect.ToWPFRect();
		}
	}
}
