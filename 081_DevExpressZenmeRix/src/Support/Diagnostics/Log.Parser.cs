namespace DevExpress.CodeRush.Diagnostics.Parser {
	/// <summary>
	/// Log of the category "Parser".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
