namespace DevExpress.CodeRush.Common.Loader {
	/// <summary>
	/// What ZenmeRixLoader.Load tells its caller: whether the platform was brought up (the plug-ins
	/// then finish loading through the loader engine).
	/// </summary>
	public class LoadProperties {
		public bool WasLoaded { get; set; }
	}
}
