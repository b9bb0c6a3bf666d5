namespace DevExpress.CodeRush.Win32 {
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;

	public enum BackgroundMode {
		Transparent = 1,
		Opaque = 2
	}

	/// <summary>
	/// A Win32 device context. One made from a Graphics (new HDC(graphics)) holds that Graphics'
	/// device context until it is disposed; one cast from a handle only wraps it and releases
	/// nothing.
	/// </summary>
	public sealed class HDC : IDisposable {
		const string Gdi32 = "gdi32.dll";
		const int CLR_INVALID = -1;
		IntPtr _Handle;
		Graphics _Graphics;

		public HDC(Graphics graphics) {
			if (graphics == null)
				throw new ArgumentNullException("graphics");
			_Graphics = graphics;
			_Handle = graphics.GetHdc();
		}
		HDC(IntPtr handle) {
			_Handle = handle;
		}

		[DllImport(Gdi32)]
		static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
		[DllImport(Gdi32)]
		static extern int GetTextColor(IntPtr hdc);
		[DllImport(Gdi32)]
		static extern int SetTextColor(IntPtr hdc, int crColor);
		[DllImport(Gdi32)]
		static extern int GetBkMode(IntPtr hdc);
		[DllImport(Gdi32)]
		static extern int SetBkMode(IntPtr hdc, int iBkMode);

		/// <summary>
		/// Selects the font, pen, brush or bitmap into the device context and returns the object of
		/// that kind it replaced.
		/// </summary>
		public IntPtr SelectObject(IntPtr gdiObject) {
			return SelectObject(_Handle, gdiObject);
		}

		/// <summary>A memory device context like this one; delete it with NativeMethods.DeleteDC.</summary>
		public HDC CreateCompatible() {
			return NativeMethods.CreateCompatibleDC(this);
		}
		/// <summary>A bitmap of the rectangle's size that fits this device context; delete it with NativeMethods.DeleteObject.</summary>
		public IntPtr CreateCompatibleBitmap(Rectangle rect) {
			return NativeMethods.CreateCompatibleBitmap(this, rect.Width, rect.Height);
		}
		/// <summary>Copies the destination rectangle's size of pixels from source, starting at sourceLocation, into the rectangle.</summary>
		public bool BitBlt(Rectangle destination, HDC source, Point sourceLocation) {
			return NativeMethods.BitBlt(this, destination.X, destination.Y, destination.Width, destination.Height, source, sourceLocation.X, sourceLocation.Y);
		}

		public Color TextColor {
			get { return ColorTranslator.FromWin32(GetTextColor(_Handle)); }
			set { SetTextColor(_Handle, ColorTranslator.ToWin32(value)); }
		}
		public BackgroundMode BackgroundMode {
			get { return (BackgroundMode)GetBkMode(_Handle); }
			set { SetBkMode(_Handle, (int)value); }
		}
		public IntPtr Handle {
			get { return _Handle; }
		}
		public bool IsEmpty {
			get { return _Handle == IntPtr.Zero; }
		}

		/// <summary>
		/// Gives the device context back to the Graphics it came from.
		/// </summary>
		public void Dispose() {
			if (_Graphics != null && _Handle != IntPtr.Zero)
				_Graphics.ReleaseHdc(_Handle);
			_Graphics = null;
			_Handle = IntPtr.Zero;
		}

		public static explicit operator HDC(IntPtr handle) {
			return new HDC(handle);
		}
		public static implicit operator IntPtr(HDC hdc) {
			return hdc == null ? IntPtr.Zero : hdc._Handle;
		}
	}
}
