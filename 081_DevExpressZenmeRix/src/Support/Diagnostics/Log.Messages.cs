namespace DevExpress.CodeRush.Diagnostics.Messages {
	/// <summary>
	/// Log of the category "Messages".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
