using System.Runtime.InteropServices;
using System;

namespace DevExpress.XamlTools.Common {
	/// <summary>
	/// Reads the calling thread's last Win32 error code from kernel32.
	/// </summary>
	internal class Kernel32Wrapper {
		[DllImport("kernel32", EntryPoint = "GetLastError")]
		public static extern Int32 GetLastError();
	}
}
