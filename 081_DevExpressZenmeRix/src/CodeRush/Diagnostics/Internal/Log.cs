namespace DevExpress.CodeRush.Diagnostics.Internal {
	/// <summary>
	/// Log of the internal host services (category "Internal").
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
