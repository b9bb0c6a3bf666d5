namespace DevExpress.CodeRush.Diagnostics.Interop {
	/// <summary>
	/// Log of the IDE interop layer (category "Interop").
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
