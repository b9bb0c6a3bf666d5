namespace DevExpress.CodeRush.Diagnostics.Commands {
	/// <summary>
	/// Log of the category "Commands".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
