namespace DevExpress.CodeRush.Win32.API {
	/// <summary>Window messages under their winuser.h names (WM_*), as the status bar code sends them.</summary>
	public static class WM {
		public const WindowMessage SIZE = WindowMessage.WM_SIZE;
	}
}
