namespace DevExpress.CodeRush.Diagnostics.Loader {
	/// <summary>
	/// Log of the category "Loader".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
