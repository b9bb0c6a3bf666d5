namespace DevExpress.CodeRush.Win32.Messages {
	/// <summary>The mouse messages that the mouse hook's handlers tell apart (winuser.h).</summary>
	public enum MouseMessages {
		WM_NCLBUTTONDOWN = 0x00A1,
		WM_NCLBUTTONDBLCLK = 0x00A3,
		WM_NCRBUTTONDOWN = 0x00A4,
		WM_NCRBUTTONDBLCLK = 0x00A6,
		WM_MOUSEWHEEL = 0x020A
	}
}
