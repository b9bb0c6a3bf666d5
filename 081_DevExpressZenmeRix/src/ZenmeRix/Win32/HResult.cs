namespace DevExpress.ZenmeRix.Win32 {
	/// <summary>
	/// Tests of COM result codes: negative values are failures.
	/// </summary>
	public static class HResult {
		public const int S_OK = 0;
		public static bool Succeeded(int hr) {
			return hr >= 0;
		}
		public static bool Failed(int hr) {
			return hr < 0;
		}
		public static int GetFacility(int hr) {
			return (hr >> 16) & 0x1FFF;
		}
		public static int GetCode(int hr) {
			return hr & 0xFFFF;
		}
		public const int E_NOTIMPL = unchecked((int)0x80004001);
		public const int E_INVALIDARG = unchecked((int)0x80070057);
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
		public const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);
	}
}
