namespace DevExpress.CodeRush.VSTools {
	/// <summary>
	/// Log of the category "VSTools" (the text field engine's).
	/// </summary>
	public class Log : DevExpress.CodeRush.Diagnostics.LogBase<Log> {
	}
}
