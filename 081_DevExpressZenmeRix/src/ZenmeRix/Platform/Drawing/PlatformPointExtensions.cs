namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// Takes a GDI point (as GDI text views report their points) back into the drawing platform.
	/// </summary>
	public static class PlatformPointExtensions {
		/// <summary>
		/// The point as a value of the drawing platform of type T (a Point), through the converter
		/// the GDI platform registered.
		/// </summary>
		public static T ConvertBack<T>(this System.Drawing.Point point) {
			object value = PlatformEngine.ConvertFromPlatform(point);
			return value is T ? (T)value : PlatformEngine.ConvertBack<T>(value);
		}
	}
}
