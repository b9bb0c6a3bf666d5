namespace DevExpress.ZenmeRix.Diagnostics.MetaData {
	using DevExpress.CodeRush.Diagnostics;

	/// <summary>
	/// Log of the metadata reader (category "MetaData").
	/// </summary>
	public class Log : LogBase<Log> {
	}
}
