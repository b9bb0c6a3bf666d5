namespace DevExpress.CodeRush.Win32.API {
	/// <summary>Window styles (winuser.h WS_*).</summary>
	[System.Flags]
	public enum WS : uint {
		Child = 0x40000000,
		Visible = 0x10000000
	}
}
