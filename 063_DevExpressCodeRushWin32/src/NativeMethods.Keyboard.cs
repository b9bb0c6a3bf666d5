namespace DevExpress.CodeRush.Win32 {
	using System.Runtime.InteropServices;

	public static partial class NativeMethods {
		/// <summary>The state of a virtual key: the high bit is set while it is down, the low bit while it is toggled.</summary>
		[DllImport("user32.dll")]
		public static extern short GetKeyState(int nVirtKey);
	}
}
