namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// Named colors of the drawing platform (the standard web color values).
	/// </summary>
	public static class Colors {
		public static Color AliceBlue { get { return Color.FromArgb(unchecked((int)0xFFF0F8FF)); } }
		public static Color Black { get { return Color.FromArgb(unchecked((int)0xFF000000)); } }
		public static Color Blue { get { return Color.FromArgb(unchecked((int)0xFF0000FF)); } }
		public static Color DarkBlue { get { return Color.FromArgb(unchecked((int)0xFF00008B)); } }
		public static Color DarkOrange { get { return Color.FromArgb(unchecked((int)0xFFFF8C00)); } }
		public static Color DarkRed { get { return Color.FromArgb(unchecked((int)0xFF8B0000)); } }
		public static Color DodgerBlue { get { return Color.FromArgb(unchecked((int)0xFF1E90FF)); } }
		public static Color Gray { get { return Color.FromArgb(unchecked((int)0xFF808080)); } }
		public static Color LightBlue { get { return Color.FromArgb(unchecked((int)0xFFADD8E6)); } }
		public static Color LightGray { get { return Color.FromArgb(unchecked((int)0xFFD3D3D3)); } }
		public static Color Red { get { return Color.FromArgb(unchecked((int)0xFFFF0000)); } }
		public static Color SteelBlue { get { return Color.FromArgb(unchecked((int)0xFF4682B4)); } }
		public static Color Transparent { get { return Color.FromArgb(0x00FFFFFF); } }
		public static Color White { get { return Color.FromArgb(unchecked((int)0xFFFFFFFF)); } }
		public static Color YellowGreen { get { return Color.FromArgb(unchecked((int)0xFF9ACD32)); } }
	}
}
