/*
 * Declares a callback that takes no parameters and returns nothing.
 */
namespace DevExpress.CodeRush.Core {
	#region AsyncTestAction
	public delegate void AsyncTestAction();
	#endregion
}
