namespace DevExpress.CodeRush.Win32 {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A handle of a Win32 region. The region belongs to whoever created it, who deletes it with
	/// DeleteObject.
	/// </summary>
	public struct HRGN {
		public static readonly HRGN Empty = new HRGN(IntPtr.Zero);
		readonly IntPtr _Handle;

		public HRGN(IntPtr handle) {
			_Handle = handle;
		}

		[DllImport("gdi32.dll")]
		static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

		/// <summary>
		/// A new region that covers nothing, to combine other regions into.
		/// </summary>
		public static HRGN CreateEmpty() {
			return new HRGN(CreateRectRgn(0, 0, 0, 0));
		}

		public IntPtr Handle {
			get { return _Handle; }
		}
		public bool IsEmpty {
			get { return _Handle == IntPtr.Zero; }
		}

		public static implicit operator IntPtr(HRGN region) {
			return region._Handle;
		}
		public static explicit operator HRGN(IntPtr handle) {
			return new HRGN(handle);
		}
		public static bool operator ==(HRGN region1, HRGN region2) {
			return region1._Handle == region2._Handle;
		}
		public static bool operator !=(HRGN region1, HRGN region2) {
			return region1._Handle != region2._Handle;
		}
		public override bool Equals(object obj) {
			return obj is HRGN && ((HRGN)obj)._Handle == _Handle;
		}
		public override int GetHashCode() {
			return _Handle.GetHashCode();
		}
	}
}
