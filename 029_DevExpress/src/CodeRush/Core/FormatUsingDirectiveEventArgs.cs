/*
 * Declares a callback that sets, by ref, the using-directive text for a namespace.
 */
namespace DevExpress.CodeRush.Core {
	#region FormatUsingDirectiveEventHandler Event Arguments
	public delegate void FormatUsingDirectiveEventHandler(string namespaceName, ref string usingDirective);
	#endregion
}
