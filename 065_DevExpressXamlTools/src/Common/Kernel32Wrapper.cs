using System.Runtime.InteropServices;
using System;

namespace DevExpress.XamlTools.Common {
	/// <summary>
	/// Reads the last Win32 error code that a call declared with SetLastError left on the calling thread.
	/// </summary>
	internal class Kernel32Wrapper {
		public static Int32 GetLastError() {
			return Marshal.GetLastWin32Error();
		}
	}
}
