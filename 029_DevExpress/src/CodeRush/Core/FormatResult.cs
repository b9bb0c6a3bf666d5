/*
 * Declares two enumerations; Success and Default are their zero values, which unset fields hold.
 */
namespace DevExpress.CodeRush.Core {
	#region FormatResult Enumeration
	public enum FormatResult { Success, Failure }
	#endregion
	#region FormatStyle Enumeration
	public enum FormatStyle { Default, Format, None }
	#endregion
}
