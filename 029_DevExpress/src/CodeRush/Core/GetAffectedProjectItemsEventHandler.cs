/*
 * Declares a callback, given a sender and arguments, that gets the affected project items.
 */
namespace DevExpress.CodeRush.Core {
	#region GetAffectedProjectItemsEventHandler Event Arguments
	public delegate void GetAffectedProjectItemsEventHandler(object sender, GetAffectedProjectItemsEventArgs ea);
	#endregion
}
