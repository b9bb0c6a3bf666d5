namespace DevExpress.CodeRush.Wpf {
	/// <summary>The image theming of the running IDE, set while the engine runs; null outside it.</summary>
	public static class ImageTheming {
		public static IImageThemingUtilities ImageThemingUtilities { get; set; }
	}
}
