namespace DevExpress.CodeRush.Diagnostics.TextViews {
	/// <summary>
	/// Log of the category "TextViews".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
