/*
 * Declares a callback that takes no parameters and returns nothing.
 */
namespace DevExpress.CodeRush.Core {
	#region DefaultHandler
	public delegate void DefaultHandler();
	#endregion
}
