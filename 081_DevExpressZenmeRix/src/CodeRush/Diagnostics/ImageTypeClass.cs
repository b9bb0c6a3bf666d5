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
		public static readonly ImageTypeClass PlugIn = new ImageTypeClass("PlugIn");
		public static readonly ImageTypeClass Options = new ImageTypeClass("Options");
		public static readonly ImageTypeClass Red = new ImageTypeClass("Red");
		public static readonly ImageTypeClass Green = new ImageTypeClass("Green");
		public static readonly ImageTypeClass Blue = new ImageTypeClass("Blue");
		public static readonly ImageTypeClass Cyan = new ImageTypeClass("Cyan");
		public static readonly ImageTypeClass Magenta = new ImageTypeClass("Magenta");
		public static readonly ImageTypeClass Yellow = new ImageTypeClass("Yellow");
		public static readonly ImageTypeClass Lime = new ImageTypeClass("Lime");
		public static readonly ImageTypeClass Violet = new ImageTypeClass("Violet");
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
