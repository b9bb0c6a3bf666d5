namespace DevExpress.CodeRush.Diagnostics.RegEx {
	/// <summary>
	/// Log of the category "RegEx".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
