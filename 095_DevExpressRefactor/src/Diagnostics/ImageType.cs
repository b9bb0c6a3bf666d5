/*
 * Names images for message severities, colors, code elements and tool items; Info is zero.
 */
namespace DevExpress.Refactor.Diagnostics {
	public enum ImageType {
		Info,
		Note,
		Warning,
		Error,
		Image,
		PlugIn,
		Options,
		Window,
		Assembly,
		Class,
		Enumeration,
		Blue,
		Cyan,
		Green,
		Lime,
		Magenta,
		Red,
		Violet,
		Yellow,
		Clock,
		CallStack,
		Method,
		Success,
		Failure,
		Font,
		SourceShapes
	}
}
