namespace DevExpress.CodeRush.Diagnostics.Templates {
	/// <summary>
	/// Log of the category "Templates".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
