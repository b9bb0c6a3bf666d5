namespace DevExpress.CodeRush.Diagnostics.DebugMode {
	/// <summary>
	/// Log of the debugger visualizer (category "DebugMode").
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
