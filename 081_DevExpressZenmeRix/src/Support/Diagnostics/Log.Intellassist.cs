namespace DevExpress.CodeRush.Diagnostics.Intellassist {
	/// <summary>
	/// Log of the category "Intellassist".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
