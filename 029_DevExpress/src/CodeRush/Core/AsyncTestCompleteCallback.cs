/*
 * Declares a callback that takes no parameters and returns nothing.
 */
namespace DevExpress.CodeRush.Core {
	#region AsyncTestCompleteCallback
	public delegate void AsyncTestCompleteCallback();
	#endregion
}
