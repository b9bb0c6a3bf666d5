namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// The named cursors, and the conversion of cursors between the drawing platform and the running platform (a Windows Forms or
	/// a WPF cursor), through the converters that platform registered.
	/// </summary>
	public static class Cursors {
		public static Cursor Default {
			get { return Cursor.Default; }
		}
		public static Cursor Hand {
			get { return Cursor.Hand; }
		}
		public static T ConvertTo<T>(Cursor cursor) {
			return PlatformEngine.ConvertBack<T>(cursor);
		}
		public static Cursor ConvertFrom(object platformCursor) {
			object cursor = PlatformEngine.ConvertFromPlatform(platformCursor);
			return cursor is Cursor ? (Cursor)cursor : Cursor.Default;
		}
	}
}
