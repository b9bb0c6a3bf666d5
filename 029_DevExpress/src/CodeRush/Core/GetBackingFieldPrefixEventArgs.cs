/*
 * Declares a callback that takes no parameters and returns the prefix string.
 */
namespace DevExpress.CodeRush.Core {
	#region GetBackingFieldPrefixEventHandler Event Arguments
	public delegate string GetBackingFieldPrefixEventHandler();
	#endregion
}
