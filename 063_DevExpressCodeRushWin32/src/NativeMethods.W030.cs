namespace DevExpress.CodeRush.Win32 {
	using System;
	using System.Runtime.InteropServices;

	public static partial class NativeMethods {
		/// <summary>The module of the running program (null) or of a loaded library, for a global hook.</summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr GetModuleHandle(string lpModuleName);
	}
}
