namespace DevExpress.CodeRush.Diagnostics.WindowsHooks {
	/// <summary>
	/// Log of the category "WindowsHooks".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
