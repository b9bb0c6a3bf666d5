namespace DevExpress.CodeRush.Diagnostics.Core {
	/// <summary>
	/// Log of the category "Core".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
