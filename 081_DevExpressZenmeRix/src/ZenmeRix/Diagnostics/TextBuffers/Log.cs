namespace DevExpress.ZenmeRix.Diagnostics.TextBuffers {
	using DevExpress.CodeRush.Diagnostics;

	/// <summary>
	/// Log of the text buffers (category "TextBuffers").
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
