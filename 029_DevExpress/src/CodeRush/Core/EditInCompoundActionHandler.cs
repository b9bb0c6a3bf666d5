/*
 * Declares a callback that takes no parameters and returns nothing.
 */
namespace DevExpress.CodeRush.Core {
	#region EditInCompoundActionHandler
	public delegate void EditInCompoundActionHandler();
	#endregion
}
