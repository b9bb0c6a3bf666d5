namespace DevExpress.CodeRush.Diagnostics.Menus {
	/// <summary>
	/// Log of the category "Menus".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
