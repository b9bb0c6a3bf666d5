namespace DevExpress.CodeRush.Diagnostics.UserInterface {
	/// <summary>
	/// Log of the category "UserInterface".
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
