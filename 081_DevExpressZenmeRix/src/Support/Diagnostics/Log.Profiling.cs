namespace DevExpress.CodeRush.Diagnostics.Profiling {
	/// <summary>
	/// Log of the category "Profiling".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
