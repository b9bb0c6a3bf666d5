/*
 * Wraps Win32 calls that read a window's title and screen bounds and that walk its child windows.
 * Each EnumWindows overload lazily visits one level of siblings and yields the windows that pass a
 * predicate; when asked, it descends depth-first into a child before moving on to that child's
 * next sibling. FindFirstWindow stops at the first such window, and FindWindowWithText and
 * GetFirstChild are built on it.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Win32.Structs;
using System.Linq;

namespace DevExpress.CodeRush.VisualStudio.Helpers {
	public class WindowHelper
	{
		WindowHelper()
		{
		}

		public static string GetWindowText(IntPtr hWnd)
		{
			if (hWnd == IntPtr.Zero)
				return string.Empty;

			// The buffer holds the reported length plus one for the terminating null that
			// GetWindowText writes.
			var sb = new System.Text.StringBuilder(NativeMethods.GetWindowTextLength(hWnd) + 1);
			NativeMethods.GetWindowText(hWnd, sb, sb.Capacity);
			return sb.ToString();
		}

		public static Rectangle GetWindowBounds(IntPtr hWnd)
		{
			if (hWnd == IntPtr.Zero)
				return Rectangle.Empty;

			RECT rect = NativeMethods.GetWindowRect(new HWND(hWnd));
			return new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
		}

		public static IntPtr FindWindowWithText(IntPtr scope, string text)
		{
			if (scope == IntPtr.Zero || string.IsNullOrEmpty(text))
				return IntPtr.Zero;

			return WindowHelper.FindFirstWindow(scope, true,
				hwnd => {
					string textHwnd = WindowHelper.GetWindowText(hwnd);
					// string.Compare with no options is case-sensitive, so only a title with the
					// same case matches; the first match in depth-first order wins.
					return !string.IsNullOrEmpty(textHwnd) && string.Compare(textHwnd, text) == 0;
				});
		}

		public static IntPtr GetFirstChild(IntPtr scope)
		{
			// With no descent and a predicate that accepts any non-zero handle, this returns the
			// first direct child of scope, or zero when there is none.
			return WindowHelper.FindFirstWindow(scope, false, 
				hwnd => hwnd != IntPtr.Zero);
		}

		public static IntPtr GetParent(IntPtr hWnd)
		{
			return NativeMethods.GetWindow(hWnd, WindowRelationship.Owner);
		}


		public static IEnumerable<HWND> EnumWindows(HWND target, bool checkDeepLevels, Predicate<HWND> check)
		{
			if (target.IsEmpty)
				yield break;

			// Starts at the top child in z-order and follows Next siblings; this overload calls
			// the predicate without a null test.
			IntPtr topWindow = NativeMethods.GetTopWindow(target.Handle);
			var childWindow = new HWND(topWindow);
			while (!childWindow.IsEmpty)
			{
				if(check(childWindow))
					yield return childWindow;

				if(checkDeepLevels)
				{
					var deepEnum = EnumWindows(childWindow, checkDeepLevels, check);
					foreach (var i in deepEnum)
						yield return i;
				}
				IntPtr hWnd = NativeMethods.GetWindow(childWindow.Handle, WindowRelationship.Next);
				childWindow = new HWND(hWnd);

			}
		}

		public static IEnumerable<IntPtr> EnumWindows(IntPtr target, bool checkDeepLevels, Predicate<IntPtr> check)
		{
			if (target == IntPtr.Zero)
				yield break;

			// A null predicate yields nothing rather than every window.
			if(check == null)
				yield break;

			IntPtr childWindow = NativeMethods.GetWindow(target, WindowRelationship.FirstChild);
			while (childWindow != IntPtr.Zero)
			{
				if(check(childWindow))
					yield return childWindow;

				if(checkDeepLevels)
				{
					var deepEnum = EnumWindows(childWindow, true, check);
					foreach (var i in deepEnum)
						yield return i;
				}

				childWindow = NativeMethods.GetWindow(childWindow, WindowRelationship.Next);
			}
		}

		public static IntPtr FindFirstWindow(IntPtr target, bool checkDeepLevels, Predicate<IntPtr> check)
		{
			var enumerator = EnumWindows(target, checkDeepLevels, check);
			if (enumerator == null)
				return IntPtr.Zero;
			// Enumeration is lazy, so the walk stops at the first match; FirstOrDefault gives
			// IntPtr.Zero when nothing matches.
			return enumerator.FirstOrDefault();
		}
	}
}
