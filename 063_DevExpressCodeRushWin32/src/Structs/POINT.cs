namespace DevExpress.CodeRush.Win32.Structs {
	using System.Runtime.InteropServices;

	/// <summary>
	/// Win32 POINT, RECT and the WINDOWPLACEMENT values (winuser.h), laid out for interop.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct POINT {
		public int X;
		public int Y;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct RECT {
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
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
