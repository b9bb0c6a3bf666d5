using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Win32
{
	/// <summary>
	/// COM result codes and their tests, as the IDE's interfaces return them.
	/// </summary>
	public static class HRESULT
	{
		public const int S_OK = 0;
		public const int E_NOTIMPL = unchecked((int)0x80004001);
		public const int E_FAIL = unchecked((int)0x80004005);

		public static bool Succeeded(int hr)
		{
			return hr >= 0;
		}
		public static void ThrowOnError(int hr)
		{
			if (hr < 0)
				Marshal.ThrowExceptionForHR(hr);
		}
	}

	/// <summary>
	/// The scroll bars of a window, as GetScrollInfo and the IDE's text views number them.
	/// </summary>
	public enum ScrollBarConstants
	{
		SB_HORZ = 0,
		SB_VERT = 1,
		SB_BOTH = 3
	}
}
