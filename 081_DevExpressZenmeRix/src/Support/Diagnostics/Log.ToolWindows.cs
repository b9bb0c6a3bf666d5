namespace DevExpress.CodeRush.Diagnostics.ToolWindows {
	/// <summary>
	/// Log of the category "ToolWindows".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
