/*
 * Declares a callback that takes no parameters and returns a string.
 */
namespace DevExpress.CodeRush.Core {
	#region GetContinueStatementEventHandler Event Arguments
	public delegate string GetContinueStatementEventHandler();
	#endregion
}
