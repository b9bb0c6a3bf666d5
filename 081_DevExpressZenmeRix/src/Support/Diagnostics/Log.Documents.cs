namespace DevExpress.CodeRush.Diagnostics.Documents {
	/// <summary>
	/// Log of the category "Documents".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
