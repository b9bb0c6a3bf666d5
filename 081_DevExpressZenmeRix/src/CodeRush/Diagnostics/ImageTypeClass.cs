namespace DevExpress.CodeRush.Diagnostics {
	/// <summary>
	/// The image a log message is shown with; logs may derive their own sets.
	/// </summary>
	public class ImageTypeClass {
		public static readonly ImageTypeClass Success = new ImageTypeClass("Success");
		public static readonly ImageTypeClass Failure = new ImageTypeClass("Failure");
		public static readonly ImageTypeClass Window = new ImageTypeClass("Window");
		public static readonly ImageTypeClass Note = new ImageTypeClass("Note");
		public static readonly ImageTypeClass Warning = new ImageTypeClass("Warning");
		public static readonly ImageTypeClass Error = new ImageTypeClass("Error");
		public static readonly ImageTypeClass Clock = new ImageTypeClass("Clock");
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
