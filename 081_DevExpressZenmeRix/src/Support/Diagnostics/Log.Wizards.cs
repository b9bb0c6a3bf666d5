namespace DevExpress.CodeRush.Diagnostics.Wizards {
	/// <summary>
	/// Log of the category "Wizards".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
