namespace DevExpress.CodeRush.Diagnostics.Events {
	/// <summary>
	/// Log of the category "Events".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
