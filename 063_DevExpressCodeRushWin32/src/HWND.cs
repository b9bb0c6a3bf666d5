using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Win32 {
	/// <summary>
	/// A window handle; it can own a dialog, be compared, and be sent messages.
	/// </summary>
	public struct HWND : IWin32Window, IEquatable<HWND> {
		public static readonly HWND Empty = new HWND(IntPtr.Zero);
		readonly IntPtr _Handle;
		public HWND(IntPtr handle) {
			_Handle = handle;
		}
		public HWND(int handle) : this(new IntPtr(handle)) {
		}
		public IntPtr Handle {
			get { return _Handle; }
		}
		public bool IsEmpty {
			get { return _Handle == IntPtr.Zero; }
		}
		/// <summary>
		/// The window's class name; empty for no window.
		/// </summary>
		public string ClassName {
			get { return IsEmpty ? string.Empty : NativeMethods.GetClassName(_Handle); }
		}
		/// <summary>
		/// The client area, in the window's own coordinates (so its top-left is 0, 0).
		/// </summary>
		public Structs.RECT ClientRect {
			get { return NativeMethods.GetClientRect(this); }
		}
		/// <summary>
		/// The device context of the whole window; give it back with NativeMethods.ReleaseDC.
		/// </summary>
		public HDC GetWindowDC() {
			return NativeMethods.GetWindowDC(this);
		}
		/// <summary>
		/// The window's bounds on the screen.
		/// </summary>
		public Structs.RECT WindowRect {
			get { return NativeMethods.GetWindowRect(this); }
		}
		/// <summary>
		/// The window's parent (or owner); empty for a top-level window without one.
		/// </summary>
		public HWND ParentHandle {
			get { return IsEmpty ? Empty : new HWND(NativeMethods.GetParent(_Handle)); }
		}
		/// <summary>
		/// The window's title or text; empty for no window.
		/// </summary>
		public string WindowText {
			get { return IsEmpty ? string.Empty : NativeMethods.GetWindowText(_Handle); }
		}
		/// <summary>
		/// The window in the given relation to this one (its first child, the next sibling below it,
		/// its owner); empty when there is none.
		/// </summary>
		public HWND GetWindow(WindowRelationship relationship) {
			return NativeMethods.GetWindow(this, relationship);
		}
		public IntPtr SendMessage(WindowMessage message, IntPtr wParam, IntPtr lParam) {
			return SendMessage(_Handle, (uint)message, wParam, lParam);
		}
		/// <summary>
		/// Sends the message, waiting at most timeout milliseconds (and not at all for a hung
		/// window); the window's answer, or zero when it gave none in time.
		/// </summary>
		public IntPtr SendMessageTimeout(WindowMessage message, IntPtr wParam, IntPtr lParam, int timeout) {
			IntPtr result;
			if (SendMessageTimeout(_Handle, (uint)message, wParam, lParam, SMTO_ABORTIFHUNG, (uint)timeout, out result) == IntPtr.Zero)
				return IntPtr.Zero;
			return result;
		}

		public bool Equals(HWND other) {
			return _Handle == other._Handle;
		}
		public override bool Equals(object obj) {
			return obj is HWND && Equals((HWND)obj);
		}
		public override int GetHashCode() {
			return _Handle.GetHashCode();
		}
		public static bool operator ==(HWND left, HWND right) {
			return left.Equals(right);
		}
		public static bool operator !=(HWND left, HWND right) {
			return !left.Equals(right);
		}
		// Comparing a window with a raw handle compares the handles (both convert either way).
		public static bool operator ==(HWND left, IntPtr right) {
			return left._Handle == right;
		}
		public static bool operator !=(HWND left, IntPtr right) {
			return left._Handle != right;
		}
		public static bool operator ==(IntPtr left, HWND right) {
			return left == right._Handle;
		}
		public static bool operator !=(IntPtr left, HWND right) {
			return left != right._Handle;
		}
		public static implicit operator HWND(IntPtr handle) {
			return new HWND(handle);
		}
		public static implicit operator IntPtr(HWND window) {
			return window._Handle;
		}

		const uint SMTO_ABORTIFHUNG = 0x0002;
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam, uint flags, uint timeout, out IntPtr result);
	}
}
