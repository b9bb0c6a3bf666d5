namespace DevExpress.CodeRush.Win32.Structs {
	using System.Runtime.InteropServices;

	/// <summary>
	/// Win32 POINT, RECT and the WINDOWPLACEMENT values (winuser.h), laid out for interop.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct POINT {
		public int X;
		public int Y;

		public POINT(int x, int y) {
			X = x;
			Y = y;
		}
		/// <summary>
		/// This screen point in the client coordinates of the window.
		/// </summary>
		public POINT ScreenToClient(System.Windows.Forms.IWin32Window window) {
			return NativeMethods.ScreenToClient(window, this);
		}
		public static explicit operator System.Drawing.Point(POINT point) {
			return new System.Drawing.Point(point.X, point.Y);
		}
		public static explicit operator POINT(System.Drawing.Point point) {
			POINT result;
			result.X = point.X;
			result.Y = point.Y;
			return result;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public partial struct RECT {
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public RECT(POINT topLeft, System.Drawing.Size size) {
			Left = topLeft.X;
			Top = topLeft.Y;
			Right = topLeft.X + size.Width;
			Bottom = topLeft.Y + size.Height;
		}
		public POINT TopLeft {
			get {
				POINT result;
				result.X = Left;
				result.Y = Top;
				return result;
			}
		}
		public System.Drawing.Size Size {
			get { return new System.Drawing.Size(Right - Left, Bottom - Top); }
		}
		public System.Drawing.Rectangle ToRectangle() {
			return System.Drawing.Rectangle.FromLTRB(Left, Top, Right, Bottom);
		}

		public static readonly RECT Empty = new RECT();
		public RECT(int left, int top, int right, int bottom) {
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}
		public int Width {
			get { return Right - Left; }
		}
		public int Height {
			get { return Bottom - Top; }
		}
		/// <summary>
		/// Moves each side outwards by its own amount (inwards for a negative one).
		/// </summary>
		public void Inflate(int left, int top, int right, int bottom) {
			Left -= left;
			Top -= top;
			Right += right;
			Bottom += bottom;
		}
		public static implicit operator System.Drawing.Rectangle(RECT rect) {
			return rect.ToRectangle();
		}
		public static explicit operator RECT(System.Drawing.Rectangle rect) {
			return new RECT(rect.Left, rect.Top, rect.Right, rect.Bottom);
		}
	}

	public enum WindowPlacementFlags : uint {
		SetMinPosition = 0x0001,
		RestoreToMaximized = 0x0002,
		AsyncWindowPlacement = 0x0004
	}

	public enum ShowWindowCommand : uint {
		Hide = 0,
		ShowNormal = 1,
		ShowMinimized = 2,
		ShowMaximized = 3,
		ShowNoActivate = 4,
		Show = 5,
		Minimize = 6,
		ShowMinNoActive = 7,
		ShowNA = 8,
		Restore = 9,
		ShowDefault = 10,
		ForceMinimize = 11
	}
}
