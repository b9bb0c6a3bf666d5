namespace DevExpress.CodeRush.Platform.Diagnostics {
	using DevExpress.CodeRush.Diagnostics;

	/// <summary>
	/// Log of the platform layer (category "Diagnostics").
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
