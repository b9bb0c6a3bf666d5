namespace DevExpress.ZenmeRix.Win32 {
	/// <summary>
	/// Tests of COM result codes: negative values are failures.
	/// </summary>
	public static class HResult {
		public static bool Failed(int hr) {
			return hr < 0;
		}
	}
}
