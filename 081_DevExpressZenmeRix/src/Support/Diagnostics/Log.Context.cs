namespace DevExpress.CodeRush.Diagnostics.Context {
	/// <summary>
	/// Log of the category "Context".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
