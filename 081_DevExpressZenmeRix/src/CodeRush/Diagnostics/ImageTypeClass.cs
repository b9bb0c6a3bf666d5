namespace DevExpress.CodeRush.Diagnostics {
	/// <summary>
	/// The image a log message is shown with; logs may derive their own sets.
	/// </summary>
	public class ImageTypeClass {
		public static readonly ImageTypeClass Success = new ImageTypeClass("Success");
		public static readonly ImageTypeClass Failure = new ImageTypeClass("Failure");
		public static readonly ImageTypeClass Window = new ImageTypeClass("Window");
		readonly string _Name;
		protected ImageTypeClass() {
			_Name = GetType().Name;
		}
		ImageTypeClass(string name) {
			_Name = name;
		}
		public override string ToString() {
			return _Name;
		}
	}
}
