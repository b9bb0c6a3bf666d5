namespace DevExpress.CodeRush.Diagnostics.General {
	/// <summary>
	/// Log of the category "General".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
